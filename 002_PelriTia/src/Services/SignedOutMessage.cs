/*
 * Empty messenger message sent once sign-out has cleared the stored tokens.
 */
namespace PelriTia.Services;

public class SignedOutMessage
{
}
