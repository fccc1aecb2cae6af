// Stands in for the company back-end's account service: sign-up, sign-in (password, phone code, external token), tokens, profile, password reset.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace Server;

public static class AuthEndpoints
{
    public record LoginIn(string Username, string Password, bool Terms, [property: JsonPropertyName("client_id")] string ClientId,
        string FirstName, string LastName, string ActionUrl);
    public record PhoneIn(string ISOAlpha2, string Number, bool Terms);
    public record PhoneCodeIn([property: JsonPropertyName("client_id")] string ClientId, string Username, string VerificationCode);
    public record MsalIn([property: JsonPropertyName("client_id")] string ClientId, string Token);
    public record RefreshIn(string RefreshToken, [property: JsonPropertyName("client_id")] string ClientId);
    public record ForgotIn(string Email, string RedirectUrl);
    public record ResetIn(string Id, string Guid, string NewPassword);
    public record UpdateUserIn(string FirstName, string LastName, string Email, string TelephoneNumber, string MobileNumber, string Image);
    public record MarketingIn(bool Over16, bool News, bool Promotions);

    static readonly Regex EmailRule = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static void Map(WebApplication app, State s)
    {
        var account = app.MapGroup("/api/account");

        account.MapPost("/register", (LoginIn x) =>
        {
            if (string.IsNullOrWhiteSpace(x.Username) || !EmailRule.IsMatch(x.Username)) throw new ApiError("Please enter a valid e-mail address.", "Username");
            if (x.Password is not { Length: >= 6 and <= 100 }) throw new ApiError("The password must be at least 6 characters long.", "Password");
            if (!x.Terms) throw new ApiError("You must accept the terms and conditions.", "Terms");
            if (s.UserByEmail(x.Username) != null) throw new ApiError("An account with this e-mail address already exists.", "Username");
            var u = new User { Username = x.Username, Email = x.Username, FirstName = x.FirstName, LastName = x.LastName };
            u.SetPassword(x.Password);
            s.Users.Add(u);
            s.Notify(u, "Manual", "General", "Welcome", $"<p>Hello {u.FirstName}, your account is ready.</p>");
            return SignIn(s, u, x.ClientId);
        });

        account.MapPost("/login", (LoginIn x) =>
        {
            var u = s.UserByEmail(x.Username);
            if (u == null || !u.CheckPassword(x.Password)) throw new ApiError("The user name or password is incorrect.");
            return SignIn(s, u, x.ClientId);
        });

        // The external token is a JWT from the identity provider; its e-mail claim names the account.
        account.MapPost("/login/msal", (MsalIn x) =>
        {
            JsonObject claims;
            try
            {
                var part = x.Token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                claims = JsonNode.Parse(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=')))!.AsObject();
            }
            catch (Exception) { throw new ApiError("The external token is not valid.", "Token"); }
            var email = (string)(claims["preferred_username"] ?? claims["email"] ?? claims["upn"]);
            if (email == null || !EmailRule.IsMatch(email)) throw new ApiError("The external token names no e-mail address.", "Token");
            if (claims["exp"] is JsonNode exp && DateTimeOffset.FromUnixTimeSeconds((long)exp).LocalDateTime < s.Now)
                throw new ApiError("The external token has expired.", "Token");
            var u = s.UserByEmail(email);
            if (u == null)
                s.Users.Add(u = new User { Username = email, Email = email, FirstName = (string)claims["given_name"], LastName = (string)claims["family_name"] });
            return SignIn(s, u, x.ClientId);
        });

        account.MapPost("/login/phone", (PhoneIn x) =>
        {
            var number = new string((x.Number ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
            if (number.Length < 6 || string.IsNullOrEmpty(x.ISOAlpha2)) throw new ApiError("Please enter a valid phone number.", "Number");
            if (!x.Terms) throw new ApiError("You must accept the terms and conditions.", "Terms");
            var username = x.ISOAlpha2.ToUpperInvariant() + number;
            var u = s.Users.Find(u => u.Username == username);
            if (u == null) s.Users.Add(u = new User { Username = username, MobileNumber = number });
            u.PhoneCode = Random.Shared.Next(0, 1000000).ToString("000000");
            s.Mail(username, "sms", "Sign-in code", $"Your sign-in code is {u.PhoneCode}");
            return new { Username = username };
        });

        account.MapPost("/login/phone/verify", (PhoneCodeIn x) =>
        {
            var u = s.Users.Find(u => u.Username == x.Username);
            if (u?.PhoneCode == null || u.PhoneCode != x.VerificationCode?.Trim()) throw new ApiError("The verification code is not valid.", "VerificationCode");
            u.PhoneCode = null;
            return SignIn(s, u, x.ClientId);
        });

        account.MapPost("/refresh", (RefreshIn x) =>
        {
            if (x?.RefreshToken == null || !s.RefreshTokens.Remove(x.RefreshToken, out var g) || g.Expires < s.Now)
                throw new ApiError("The refresh token is not valid or has expired.");
            return SignIn(s, s.Users.Find(u => u.Id == g.UserId), x.ClientId);
        });

        account.MapPost("/forgot-password", (ForgotIn x) =>
        {
            if (s.UserByEmail(x.Email) is User u)
            {
                var token = State.Code(16);
                u.ResetTokens[token] = s.Now.AddHours(1);
                var link = $"{x.RedirectUrl}?userId={Uri.EscapeDataString(u.Id)}&token={token}";
                s.Mail(u.Email, "email", "Reset your password", "Open the link to choose a new password.", link);
            }
            return true;
        });

        account.MapPost("/reset-password", (ResetIn x) =>
        {
            var u = s.Users.Find(u => u.Id == x.Id);
            if (u == null || x.Guid == null || !u.ResetTokens.Remove(x.Guid, out var until) || until < s.Now)
                throw new ApiError("The password reset link is not valid or has expired.");
            if (x.NewPassword is not { Length: >= 6 and <= 100 }) throw new ApiError("The password must be at least 6 characters long.", "NewPassword");
            u.SetPassword(x.NewPassword);
            foreach (var k in s.RefreshTokens.Where(t => t.Value.UserId == u.Id).Select(t => t.Key).ToList()) s.RefreshTokens.Remove(k);
            return true;
        });

        var me = app.MapGroup("/api/account").Authorized(s);
        me.MapGet("/me", (HttpContext c) => s.UserJson(c.Me()));
        me.MapPut("/me", (HttpContext c, UpdateUserIn x) =>
        {
            var u = c.Me();
            if (x.Email != null && x.Email != u.Email)
            {
                if (!EmailRule.IsMatch(x.Email)) throw new ApiError("Please enter a valid e-mail address.", "Email");
                if (s.UserByEmail(x.Email) != null) throw new ApiError("An account with this e-mail address already exists.", "Email");
                if (u.Username == u.Email) u.Username = x.Email;
                u.Email = x.Email;
            }
            if (x.Image != null)
            {
                try { u.ImageBytes = Convert.FromBase64String(x.Image[(x.Image.IndexOf(',') + 1)..]); }
                catch (FormatException) { throw new ApiError("The image could not be read.", "Image"); }
                u.Image = $"{c.BaseUrl()}/images/users/{u.Id}?v={s.NextId()}";
            }
            u.FirstName = x.FirstName ?? u.FirstName;
            u.LastName = x.LastName ?? u.LastName;
            u.TelephoneNumber = x.TelephoneNumber ?? u.TelephoneNumber;
            u.MobileNumber = x.MobileNumber ?? u.MobileNumber;
            return s.UserJson(u);
        });
        me.MapGet("/marketing-preferences", (HttpContext c) => new { c.Me().Over16, c.Me().News, c.Me().Promotions });
        me.MapPut("/marketing-preferences", (HttpContext c, MarketingIn x) =>
        {
            var u = c.Me();
            (u.Over16, u.News, u.Promotions) = (x.Over16, x.News, x.Promotions);
            return new { u.Over16, u.News, u.Promotions };
        });

        app.MapGet("/images/users/{id}", (string id) =>
            s.Users.Find(u => u.Id == id)?.ImageBytes is byte[] b ? Results.File(b, b.Length > 3 && b[0] == 0x89 ? "image/png" : "image/jpeg") : Results.NotFound());

        // Test-only: what the back-end would have sent by e-mail or SMS (reset links, sign-in codes, gifts, support), and a way to age tokens.
        app.MapGet("/test/outbox", (string to) => s.Outbox.Where(m => to == null || string.Equals(m.To, to, StringComparison.OrdinalIgnoreCase)));
        app.MapPost("/test/tokens/expire", () =>
        {
            foreach (var g in s.AccessTokens.Values) g.Expires = s.Now.AddSeconds(-1);
            return Results.NoContent();
        });
        app.MapPost("/test/clock", (int minutes) =>
        {
            s.ClockOffset += TimeSpan.FromMinutes(minutes);
            return new { Now = s.Now };
        });
    }

    static Dictionary<string, object> SignIn(State s, User u, string clientId)
    {
        // Gifts sent to this e-mail before the account existed now belong to it.
        foreach (var t in s.Issued.Where(t => t.PendingEmail != null && string.Equals(t.PendingEmail, u.Email, StringComparison.OrdinalIgnoreCase)))
            (t.OwnerId, t.PendingEmail) = (u.Id, null);
        var access = State.Code(24);
        var refresh = State.Code(24);
        var expires = s.Now.AddSeconds(s.TokenLifetimeSeconds);
        s.AccessTokens[access] = new Grant { UserId = u.Id, Expires = expires };
        s.RefreshTokens[refresh] = new Grant { UserId = u.Id, Expires = s.Now.AddDays(s.Seed.Settings.RefreshTokenDays) };
        return new()
        {
            ["access_token"] = access,
            ["token_type"] = "bearer",
            ["expires_in"] = s.TokenLifetimeSeconds,
            ["refresh_token"] = refresh,
            ["as:client_id"] = clientId,
            ["userName"] = u.Username,
            ["name"] = $"{u.FirstName} {u.LastName}".Trim(),
            [".issued"] = s.Now,
            [".expires"] = expires
        };
    }
}
