/*
 * Messenger message type whose only payload is a single bool held in Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelriTia.Services;

public class ConfigUpdated : ValueChangedMessage<bool>
{
    public ConfigUpdated(bool v) : base(v) { }
}
