
namespace PelriTia.Models;

/// <summary>
/// Carries both tokens so the old registration can be swapped for the new one.
/// </summary>
public class TokenUpdateInputModel
{
    public string NewToken { get; set; }
    public string OldToken { get; set; }
    /// <summary>
    /// The pushy device ID
    /// </summary>
    public string AppId { get; set; }
}

/// <summary>
/// A simplified version of the model sent to BusHub during login
/// </summary>
public class BHTokenUpdateInputModel : TokenUpdateInputModel
{
    /// <summary>
    /// The user and app type let the hub link the device token to an account.
    /// </summary>
    public string UserId { get; set; }
    public AppType Type { get; set; }
}
