/*
 * Request bodies for the sign-in routes: username and password, registration that adds names and
 * an action URL to them, phone number, phone number with a verification code, and a token. Only
 * ClientId is renamed on the wire, to client_id through JsonPropertyName; the other properties
 * keep their own names under the serializer's options.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    /// <summary>
    /// Inherits Username, Password, Terms and ClientId, so the client_id renaming applies here too.
    /// </summary>
    public class RegisterUserPassInputModel:LoginUserPassInputModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ActionUrl { get; set; }
    }
    public class LoginPhoneInputModel
    {
        public string ISOAlpha2 { get; set; }
        public string Number { get; set; }
        public bool Terms { get; set; }
    }

    public class LoginPhoneAndCodeInputModel
    {
        [JsonPropertyName("client_id")]
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string VerificationCode { get; set; }
    }

    public class LoginMSALInputModel
    {
        [JsonPropertyName("client_id")]
        public string ClientId { get; set; }
        public string Token { get; set; }
    }
    
    public class LoginUserPassInputModel
    {
        public string Username{ get; set; }
        public string Password{ get; set; }
        public bool Terms { get; set; }
        [JsonPropertyName("client_id")]
        public string ClientId { get; set; }

    }
    
}
