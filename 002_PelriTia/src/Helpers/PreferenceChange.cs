/*
 * Wraps a value of reference type as a messenger change notification.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelriTia.Helpers;

public class PreferenceChange<T>: ValueChangedMessage<T> where T : class
{
    public PreferenceChange(T v) : base(v)
    {
    }
}
