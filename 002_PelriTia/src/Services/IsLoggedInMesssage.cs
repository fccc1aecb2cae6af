/*
 * Messenger message carrying the new IsLoggedIn value each time that property changes.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelriTia.Services;

public class IsLoggedInMesssage : ValueChangedMessage<bool>
{
    public IsLoggedInMesssage(bool v) : base(v)
    {
    }
}
