/*
 * Token strings with expiry times; the subclass adds the owning user's id.
 */
using System;

namespace PelriTia.Models
{
    public class TokenModel
    {
        public string Token { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    public class UserTokenModel : TokenModel
    {
        public string UserId { get; set; }
    }
}
