/*
 * Request message answered with a Task the sender then awaits.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PelriTia.Services;

public class RequestReauthentication : AsyncRequestMessage<Task>
{
}
