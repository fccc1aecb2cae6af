// Stands in for the company back-end's database: seed.json plus everything the requests create, in memory.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public class ApiError(string message, string field = null) : Exception(message)
{
    public string Field { get; } = field;
}

public class State
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null };

    public Seed Seed { get; }
    /// <summary>Moved by the test route /test/clock so that tokens, tickets and sessions age.</summary>
    public TimeSpan ClockOffset { get; set; }
    public DateTime Now => DateTime.Now + ClockOffset;
    public int TokenLifetimeSeconds { get; }
    /// <summary>The orders sent when the app asks for no limit (its first page).</summary>
    public int OrdersPageSize { get; }

    public List<User> Users { get; } = [];
    public Dictionary<string, Grant> AccessTokens { get; } = [];
    public Dictionary<string, Grant> RefreshTokens { get; } = [];
    public List<Message> Outbox { get; } = [];
    public List<Order> Orders { get; } = [];
    public List<Issued> Issued { get; } = [];
    public List<Booking> Bookings { get; } = [];
    public List<Payment> Payments { get; } = [];
    public Dictionary<string, TripOffer> Offers { get; } = [];
    public HashSet<string> RedeemedRefs { get; } = [];
    public List<JsonObject> SupportRequests { get; } = [];
    int lastId = 1000;

    public State(IConfiguration config)
    {
        var path = config["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Json);
        TokenLifetimeSeconds = int.TryParse(config["TokenLifetimeSeconds"], out var s) ? s : Seed.Settings.TokenLifetimeSeconds;
        OrdersPageSize = int.TryParse(config["OrdersPageSize"], out var n) ? n : Seed.Settings.OrdersPageSize;
        foreach (var r in Seed.Regions) r.Build(Seed);
    }

    public int NextId() => ++lastId;
    public static string Code(int bytes = 6) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));

    public RegionSeed Region(int? id) => Seed.Regions.Find(r => r.Id == id) ?? throw new ApiError("Unknown region.", "regionId");
    public RegionSeed RegionByName(string name) => Seed.Regions.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
    public User UserByEmail(string email) => Users.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    public User UserOf(HttpContext ctx)
    {
        var h = ctx.Request.Headers.Authorization.ToString();
        if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return AccessTokens.TryGetValue(h[7..].Trim(), out var g) && g.Expires > Now ? Users.Find(u => u.Id == g.UserId) : null;
    }

    public string Display(decimal total) => Seed.Settings.Symbol + total.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

    public object Price(decimal total) => new
    {
        Total = total,
        DisplayTotal = Display(total),
        Seed.Settings.Symbol,
        Seed.Settings.Currency
    };

    public void Mail(string to, string kind, string subject, string body, string link = null) =>
        Outbox.Add(new Message { To = to, Kind = kind, Subject = subject, Body = body, Link = link, Date = Now });

    /// <summary>Adds a notification to the user's inbox (newest first), as the back-end does on its own events.</summary>
    public void Notify(User u, string type, string evt, string subject, string message, object details = null) =>
        u?.Notifications.Insert(0, new
        {
            Date = Now,
            Details = details ?? new { },
            Content = new { Subject = subject, Message = message },
            Type = type,
            Event = evt
        });

    public object UserJson(User u) => new
    {
        u.Username, u.Id, u.Email, u.FirstName, u.LastName, u.Image, u.TelephoneNumber, u.MobileNumber, u.DateOfBirth
    };
}

public static class StateExtensions
{
    /// <summary>Every route of the group needs a valid, unexpired bearer token; else 401.</summary>
    public static RouteGroupBuilder Authorized(this RouteGroupBuilder g, State s)
    {
        g.AddEndpointFilter(async (c, next) =>
        {
            var u = s.UserOf(c.HttpContext);
            if (u == null) return Results.Unauthorized();
            c.HttpContext.Items["user"] = u;
            return await next(c);
        });
        return g;
    }

    public static User Me(this HttpContext c) => (User)c.Items["user"];
    public static string BaseUrl(this HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
}

public class Grant
{
    public string UserId { get; set; }
    public DateTime Expires { get; set; }
}

public class Message
{
    public string To { get; set; }
    public string Kind { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public string Link { get; set; }
    public DateTime Date { get; set; }
}

public class User
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Username { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Image { get; set; }
    public byte[] ImageBytes { get; set; }
    public string TelephoneNumber { get; set; }
    public string MobileNumber { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public byte[] Salt { get; set; }
    public byte[] PasswordHash { get; set; }
    public string PhoneCode { get; set; }
    public Dictionary<string, DateTime> ResetTokens { get; } = [];
    public bool Over16 { get; set; }
    public bool News { get; set; }
    public bool Promotions { get; set; }
    public List<CartLine> Cart { get; set; } = [];
    public string CartPromo { get; set; }
    public List<string> PushTokens { get; } = [];
    public List<Subscription> Subscriptions { get; } = [];
    public List<object> Notifications { get; } = [];
    public List<Friend> Friends { get; } = [];
    public Dictionary<int, string> Groups { get; } = [];
    public BookingSession Session { get; set; }

    public void SetPassword(string password)
    {
        Salt = RandomNumberGenerator.GetBytes(16);
        PasswordHash = Hash(password, Salt);
    }

    public bool CheckPassword(string password) =>
        PasswordHash != null && password != null && CryptographicOperations.FixedTimeEquals(PasswordHash, Hash(password, Salt));

    static byte[] Hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
}

public class Subscription
{
    public string GroupName { get; set; }
    public string Action { get; set; }
    public DateTime Date { get; set; }
}

public class Friend
{
    public int Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string EmailAddress { get; set; }
}

public class CartLine
{
    public TicketSeed Ticket { get; set; }
    public FareSeed Fare { get; set; }
    public int Quantity { get; set; }
}

public class Order
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public DateTime Date { get; set; }
    public List<CartLine> Lines { get; set; }
    public decimal SubTotal { get; set; }
    public decimal Discount { get; set; }
    public decimal Total => SubTotal - Discount;
    public bool Complete { get; set; }
    public List<int> Tickets { get; } = [];
}

/// <summary>A ticket issued to a user (My tickets); PendingEmail holds a gift to someone not yet registered.</summary>
public class Issued
{
    public int Id { get; set; }
    public string UniqueCode { get; set; }
    public string OwnerId { get; set; }
    public string PendingEmail { get; set; }
    public string GiftedById { get; set; }
    public TicketSeed Ticket { get; set; }
    public FareSeed Fare { get; set; }
    public int? OrderId { get; set; }
    public DateTime Purchased { get; set; }
    public DateTime MustActivateBefore { get; set; }
    /// <summary>The start of the ticket's validity window, when it was bought before that.</summary>
    public DateTime? ActivationAfter { get; set; }
    public int ActivationsTotal { get; set; }
    public List<TicketTrip> Trips { get; } = [];
    public bool Paused { get; set; }
    public bool Cancelled { get; set; }
}

public class TicketTrip
{
    public int Id { get; set; }
    public DateTime ActivatedOn { get; set; }
    public DateTime Start { get; set; }
    public DateTime Expiry { get; set; }
    public string Location { get; set; }
}

public class Payment
{
    public string Token { get; set; }
    public string UserId { get; set; }
    public string Kind { get; set; }
    public int? OrderId { get; set; }
    public decimal Amount { get; set; }
    public string Status { get; set; } = "Open";
    public DateTime Expires { get; set; }
}

/// <summary>A bookable departure found by a trip query, kept so that a session can be started from its id.</summary>
public class TripOffer
{
    public string Id { get; set; }
    public int RegionId { get; set; }
    public int LineId { get; set; }
    public string LineName { get; set; }
    public string ServiceDescription { get; set; }
    public string Origin { get; set; }
    public string Destination { get; set; }
    public int JourneyId { get; set; }
    public string DepartureId { get; set; }
    public string Direction { get; set; }
    public DateTime RouteDeparture { get; set; }
    public StopSeed Pickup { get; set; }
    public StopSeed Dropoff { get; set; }
    public DateTime PickupTime { get; set; }
    public DateTime DropoffTime { get; set; }
    public int Capacity { get; set; }
    public Dictionary<string, int> Passengers { get; set; } = [];
    public string PickupZone { get; set; }
    public string DropoffZone { get; set; }
    public string TripConfiguration { get; set; }
    public string TransactionRef { get; set; }
    public decimal Fare(PassengerTypeSeed p, State s) => Pricing.Fare(s, this, p);
}

public class BookingSession
{
    public TripOffer Outbound { get; set; }
    public TripOffer Inbound { get; set; }
    public DateTime Expiry { get; set; }
    public JsonArray Fields { get; set; }
    /// <summary>Each leg's own fields (its trip add-ons), by the leg's offer id.</summary>
    public Dictionary<string, JsonArray> LegFields { get; set; }
    public string PromoCode { get; set; }
    public Payment Payment { get; set; }
}

public class Booking
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public TripOffer Trip { get; set; }
    public string Status { get; set; } = "Confirmed";
    public List<JsonObject> PassengerDetails { get; set; } = [];
    public List<object> Fields { get; set; } = [];
    public List<object> AllLegFields { get; set; } = [];
    public decimal Price { get; set; }
    public int? LinkedBookingId { get; set; }
    public int Edits { get; set; }
    public int? Rating { get; set; }
    public string Comment { get; set; }
    public int? TicketId { get; set; }
    public int? TripId { get; set; }
    public string UniqueCode { get; set; } = State.Code(4);
    public string Message { get; set; }
}
