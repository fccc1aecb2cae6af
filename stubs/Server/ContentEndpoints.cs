// Stands in for the company back-end's content, region, support, notification and friends services.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public static class ContentEndpoints
{
    public record SupportIn(string UserId, string EmailAddress, string EnquiryType, string FirstName, string LastName, string MobileNumber, string Message, int EnquiryTypeCode);
    public record TokenIn(string NewToken, string OldToken, string AppId, string UserId, int Type);
    public record SubscriptionIn(string GroupName, string Action);
    public record FriendIn(string FirstName, string LastName, string EmailAddress);

    public static void Map(WebApplication app, State s)
    {
        app.MapGet("/api/regions", (bool? includeRunBy) => new
        {
            Items = s.Seed.Regions.Select(r => new
            {
                r.Id, r.Name, r.DisplayName, r.Description, r.Country, r.ImageMasthead, r.Image, r.ImageInverse, r.ImageFeatured,
                RailStations = new object[0], HasPin = (bool?)r.HasPin, HasBookableService = (bool?)r.HasBookableService,
                // Its destinations are the places within a kilometre of one of its stops.
                Destinations = s.Seed.Places.Where(p => r.Stops.Any(x => x.MetresTo(p.Latitude, p.Longitude) < 1000)).Select(p => new { p.Name, Description = p.Address }),
                r.TwitterHandle, r.Type, r.PrimaryColor,
                Location = new { Latitude = r.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture), Longitude = r.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                RunBy = includeRunBy == true ? r.RunBy : null
            })
        });

        var content = app.MapGroup("/api/content");
        content.MapGet("/documents", () => new { Objects = s.Seed.Documents });
        content.MapGet("/map-themes", () => s.Seed.MapThemes);
        content.MapGet("/news", () => new
        {
            Meta = new { Limit = s.Seed.News.Count, Offset = 0, Total = s.Seed.News.Count },
            Title = "News", Link = (string)null, PubDate = s.Seed.News.Select(n => (DateTime)n["PubDate"]).DefaultIfEmpty(s.Now).Max(),
            Description = "Latest news", Language = "en-GB",
            Objects = s.Seed.News
        });
        content.MapGet("/service-updates", (string region) =>
        {
            var r = s.RegionByName(region) ?? throw new ApiError("Unknown region.", "region");
            return new
            {
                Title = $"{r.DisplayName} service updates", Link = (string)null,
                PublishedDate = r.ServiceUpdates.Select(n => (DateTime)n["PublishedDate"]).DefaultIfEmpty(s.Now).Max(),
                Description = $"Disruptions and changes in {r.DisplayName}", Generator = "Server", Language = "en-GB",
                Items = r.ServiceUpdates
            };
        });

        app.MapPost("/api/support", (HttpContext c, SupportIn x) =>
        {
            if (string.IsNullOrWhiteSpace(x.Message) && x.EnquiryTypeCode != 6) throw new ApiError("Please tell us how we can help.", "Message");
            var u = s.UserOf(c);
            var email = u?.Email ?? x.EmailAddress;
            if (string.IsNullOrWhiteSpace(email)) throw new ApiError("Please enter your e-mail address.", "EmailAddress");
            s.SupportRequests.Add(JsonSerializer.SerializeToNode(x, State.Json)!.AsObject());
            s.Mail("support", "support", $"{x.EnquiryType ?? x.EnquiryTypeCode.ToString()} from {email}", x.Message);
            return Results.NoContent();
        });

        // Push tokens may arrive before sign-in; they are then kept without a user.
        var anonymousTokens = new List<string>();
        app.MapPut("/api/notifications/token", (HttpContext c, TokenIn x) =>
        {
            if (string.IsNullOrEmpty(x.NewToken)) throw new ApiError("A token is required.", "NewToken");
            var list = s.UserOf(c)?.PushTokens ?? anonymousTokens;
            foreach (var u in s.Users) u.PushTokens.Remove(x.NewToken);
            list.Remove(x.OldToken ?? "");
            list.Add(x.NewToken);
            return new { Token = x.NewToken, ExpiryDate = s.Now.AddDays(60) };
        });
        app.MapGet("/test/push-tokens", (string email) => s.UserByEmail(email)?.PushTokens);

        var my = app.MapGroup("/api").Authorized(s);
        my.MapGet("/notifications", (HttpContext c) => new
        {
            Meta = new { SearchTerm = (string)null, Limit = c.Me().Notifications.Count, Offset = 0, Total = c.Me().Notifications.Count },
            Objects = c.Me().Notifications
        });
        my.MapGet("/notifications/subscriptions", (HttpContext c) => new
        {
            Meta = new { SearchTerm = (string)null, Limit = c.Me().Subscriptions.Count, Offset = 0, Total = c.Me().Subscriptions.Count },
            Objects = c.Me().Subscriptions.Select(x => new { x.Action, x.GroupName, date = x.Date, User = s.UserJson(c.Me()), LatestUpdate = (object)null })
        });
        my.MapPost("/notifications/subscriptions", (HttpContext c, SubscriptionIn x) =>
        {
            var u = c.Me();
            if (string.IsNullOrEmpty(x.GroupName) || string.IsNullOrEmpty(x.Action)) throw new ApiError("A group and an action are required.");
            if (u.Subscriptions.Any(y => y.GroupName == x.GroupName && y.Action == x.Action)) return Results.NoContent();
            u.Subscriptions.Add(new Subscription { GroupName = x.GroupName, Action = x.Action, Date = s.Now });
            // A new subscriber to a line hears at once of the updates that affect it.
            if (x.Action == "Service")
                foreach (var update in s.Seed.Regions.SelectMany(r => r.ServiceUpdates)
                    .Where(n => n["AffectedServices"].AsArray().Any(a => string.Equals((string)a["TicketerId"], x.GroupName, StringComparison.OrdinalIgnoreCase))))
                    s.Notify(u, "Manual", "Service", (string)update["Title"], (string)update["Description"], new { ServiceUpdate = update });
            return Results.NoContent();
        });
        my.MapDelete("/notifications/subscriptions", (HttpContext c, string groupName, string action) =>
        {
            c.Me().Subscriptions.RemoveAll(y => y.GroupName == groupName && y.Action == action);
            return Results.NoContent();
        });

        my.MapGet("/friends", (HttpContext c, string searchTerm) => c.Me().Friends
            .Where(f => string.IsNullOrEmpty(searchTerm) || $"{f.FirstName} {f.LastName} {f.EmailAddress}".Contains(searchTerm, StringComparison.OrdinalIgnoreCase))
            .Select(f => FriendJson(s, c.Me(), f)));
        my.MapPost("/friends", (HttpContext c, FriendIn x) =>
        {
            var u = c.Me();
            if (string.IsNullOrWhiteSpace(x.FirstName)) throw new ApiError("Please enter a first name.", "FirstName");
            if (string.IsNullOrWhiteSpace(x.LastName)) throw new ApiError("Please enter a last name.", "LastName");
            if (x.EmailAddress == null || !x.EmailAddress.Contains('@')) throw new ApiError("Please enter a valid e-mail address.", "EmailAddress");
            if (string.Equals(x.EmailAddress, u.Email, StringComparison.OrdinalIgnoreCase)) throw new ApiError("You cannot add yourself.", "EmailAddress");
            if (u.Friends.Any(f => string.Equals(f.EmailAddress, x.EmailAddress, StringComparison.OrdinalIgnoreCase)))
                throw new ApiError("This friend is already in your list.", "EmailAddress");
            var friend = new Friend { Id = s.NextId(), FirstName = x.FirstName.Trim(), LastName = x.LastName.Trim(), EmailAddress = x.EmailAddress.Trim() };
            u.Friends.Add(friend);
            return FriendJson(s, u, friend);
        });
        my.MapDelete("/friends/{id:int}", (HttpContext c, int id) => c.Me().Friends.RemoveAll(f => f.Id == id) > 0);
    }

    public static object FriendJson(State s, User u, Friend f)
    {
        var known = s.UserByEmail(f.EmailAddress);
        return new
        {
            f.Id,
            User = new { u.Id, u.FirstName, u.LastName, EmailAddress = u.Email, PhoneNumber = u.MobileNumber, u.Image },
            Friend = new { known?.Id, f.FirstName, f.LastName, f.EmailAddress, PhoneNumber = known?.MobileNumber, known?.Image }
        };
    }
}
