/*
 * Request and response shapes for the account API: input models for forgot-password,
 * reset-password and token refresh, and the JWT token response whose access and refresh tokens the
 * authentication service stores after sign-in.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Services;

public class ForgotPasswordInputModel
{
    public string Email { get; set; }
    public string RedirectUrl { get; set; }
}

public class ResetPasswordInputModel
{
    public string Id { get; set; }
    public string Guid { get; set; }
    public string NewPassword { get; set; }
}

public class RefreshJWTInputModel
{
    public string RefreshToken { get; set; }

    [JsonPropertyName("client_id")]
    public string ClientId { get; set; }
}

public class JWT
{
    public string access_token { get; set; }
    public string token_type { get; set; }
    public int expires_in { get; set; }
    public string refresh_token { get; set; }

    /// <summary>
    /// The attributes map wire names such as "as:client_id", ".issued" and ".expires", which are
    /// not valid C# identifiers, onto these properties.
    /// </summary>
    [JsonPropertyName("as:client_id")]
    public string client_id { get; set; }

    public string userName { get; set; }
    public string name { get; set; }

    [JsonPropertyName(".issued")]
    public DateTime issued { get; set; }

    [JsonPropertyName(".expires")]
    public DateTime expires { get; set; }
}
