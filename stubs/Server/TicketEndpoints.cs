// Stands in for the company back-end's ticket shop (catalogue, groups, cart, orders, my tickets) and for the card-payment page.
using System.Security.Cryptography;
using System.Text;
using QRCoder;

namespace Server;

public static class TicketEndpoints
{
    public record CodeIn(string UniqueCode, int FriendId, string Code);
    public record CartIn(int TicketFareId, int Quantity);
    public record PromoIn(string PromoCode);

    static readonly byte[] BarcodeKey = RandomNumberGenerator.GetBytes(32);

    public static void Map(WebApplication app, State s)
    {
        app.MapGet("/api/tickets", (HttpContext c, int? limit, int? offset, string category, string region, string[] tags, string fareType) =>
            Catalogue(s, c, s.Seed.Tickets.Where(t => t.Group == null), limit, offset, category, region, tags, fareType));
        app.MapGet("/api/tickets/tags", (string region, string category) =>
        {
            var r = s.RegionByName(region);
            var used = s.Seed.Tickets.Where(t => !t.Booking && (r == null || t.Regions.Contains(r.Id)) && (category == null || t.Category == category))
                .SelectMany(t => t.Tags).ToHashSet();
            return new
            {
                Objects = new[]
                {
                    new
                    {
                        Title = "Ticket type", Key = "tags", Type = "Checkbox",
                        Objects = s.Seed.Tags.Where(t => used.Contains(t.Id)).OrderBy(t => t.Order).Select(t => new { Title = t.Name, Value = t.Id.ToString() })
                    }
                }
            };
        });

        var my = app.MapGroup("/api").Authorized(s);
        my.MapGet("/tickets/groups", (HttpContext c, string region) =>
        {
            var r = s.RegionByName(region);
            var groups = s.Seed.Groups.Where(g => r == null || g.Region == r.Id).Select(g => GroupJson(c.Me(), g)).ToList();
            return new { Meta = new { Limit = groups.Count, Offset = 0, Total = groups.Count }, Objects = groups };
        });
        my.MapPost("/tickets/groups/{id:int}/join", (HttpContext c, int id) =>
        {
            var g = Group(s, id);
            if (!g.Request) throw new ApiError("This group does not take requests; use its code.");
            if (c.Me().Groups.GetValueOrDefault(id) == "Confirmed") throw new ApiError("You are already a member of this group.");
            c.Me().Groups[id] = "Requested";
            return GroupJson(c.Me(), g);
        });
        my.MapPost("/tickets/groups/{id:int}/join-code", (HttpContext c, int id, CodeIn x) =>
        {
            var g = Group(s, id);
            if (g.Code == null) throw new ApiError("This group cannot be joined with a code.");
            if (!string.Equals(g.Code, x.Code?.Trim(), StringComparison.OrdinalIgnoreCase)) throw new ApiError("The code is not valid.", "Code");
            c.Me().Groups[id] = "Confirmed";
            return GroupJson(c.Me(), g);
        });
        my.MapGet("/tickets/groups/{id:int}/tickets", (HttpContext c, int id, int? limit, int? offset, string category, string region, string[] tags, string fareType) =>
            Catalogue(s, c, s.Seed.Tickets.Where(t => t.Group == Group(s, id).Id), limit, offset, category, region, tags, fareType));

        my.MapGet("/my/tickets", (HttpContext c, int? limit, int? offset, string searchTerm, bool? includeCancelled, bool? includeGifted) =>
        {
            var u = c.Me();
            var list = s.Issued.Where(t => !t.Ticket.Booking && (t.OwnerId == u.Id || (includeGifted == true && t.GiftedById == u.Id)) && (includeCancelled == true || !t.Cancelled))
                .Where(t => string.IsNullOrEmpty(searchTerm) || t.Ticket.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(t => t.Purchased).ToList();
            return new
            {
                Meta = new { Limit = limit ?? list.Count, Offset = offset ?? 0, Total = list.Count },
                Objects = list.Skip(offset ?? 0).Take(limit ?? list.Count).Select(t => MyTicketJson(s, u, t)),
                UserHasImage = (bool?)(u.ImageBytes != null)
            };
        });
        my.MapGet("/my/tickets/{id:int}", (HttpContext c, int id, int? activatedTicketId) =>
            TicketItemJson(s, Mine(s, c.Me(), t => t.Id == id), activatedTicketId));
        my.MapGet("/my/tickets/code/{code}", (HttpContext c, string code, int? activatedTicketId) =>
            TicketItemJson(s, Mine(s, c.Me(), t => t.UniqueCode == code), activatedTicketId));
        my.MapPost("/my/tickets/activate", (HttpContext c, CodeIn x) =>
        {
            var t = Mine(s, c.Me(), t => t.UniqueCode == x.UniqueCode);
            var status = Status(s, t);
            if (status != "Purchased" || t.Trips.Count >= t.ActivationsTotal)
                throw new ApiError(status switch { "Active" => "This ticket is already active.", "Paused" => "This ticket is paused; resume it first.", _ => "This ticket can no longer be activated." });
            var trip = new TicketTrip { Id = s.NextId(), ActivatedOn = s.Now, Start = s.Now, Expiry = s.Now.AddMinutes(t.Ticket.ValidMinutes), Location = c.Request.Headers["BHA-Location"] };
            t.Trips.Add(trip);
            return TicketItemJson(s, t, trip.Id);
        });
        my.MapPost("/my/tickets/resume", (HttpContext c, CodeIn x) =>
        {
            var t = Mine(s, c.Me(), t => t.UniqueCode == x.UniqueCode);
            if (!t.Paused) throw new ApiError("This ticket is not paused.");
            t.Paused = false;
            return Results.NoContent();
        });
        my.MapPost("/my/tickets/gift", (HttpContext c, CodeIn x) =>
        {
            var u = c.Me();
            var t = Mine(s, u, t => t.UniqueCode == x.UniqueCode);
            if (Status(s, t) != "Purchased" || t.Trips.Count > 0) throw new ApiError("Only an unused ticket can be gifted.");
            var f = u.Friends.Find(f => f.Id == x.FriendId) ?? throw new ApiError("This friend is not in your list.", "FriendId");
            var friend = s.UserByEmail(f.EmailAddress);
            (t.OwnerId, t.PendingEmail, t.GiftedById) = (friend?.Id, friend == null ? f.EmailAddress : null, u.Id);
            s.Mail(f.EmailAddress, "email", $"{u.FirstName} sent you a ticket", $"{t.Ticket.Name} ({t.Fare.Name}) is waiting in the app under My tickets.");
            s.Notify(friend, "Ticket", "TicketPurchase", "You have been sent a ticket", $"<p>{u.FirstName} {u.LastName} sent you {t.Ticket.Name}.</p>");
            return true;
        });

        my.MapGet("/cart", (HttpContext c) => CartJson(s, c.Me()));
        my.MapPost("/cart/items", (HttpContext c, CartIn x) => SetQuantity(s, c.Me(), x.TicketFareId, q => q + Math.Max(x.Quantity, 1)));
        my.MapPut("/cart/items", (HttpContext c, CartIn x) => SetQuantity(s, c.Me(), x.TicketFareId, q => q == 0 ? throw new ApiError("This ticket is not in your cart.") : x.Quantity));
        my.MapDelete("/cart/items/{fareId:int}", (HttpContext c, int fareId) =>
        {
            c.Me().Cart.RemoveAll(l => l.Fare.Id == fareId);
            return CartJson(s, c.Me());
        });
        my.MapDelete("/cart", (HttpContext c) =>
        {
            (c.Me().Cart, c.Me().CartPromo) = ([], null);
            return CartJson(s, c.Me());
        });
        my.MapPost("/cart/promocode", (HttpContext c, PromoIn x) =>
        {
            var promo = s.Seed.PromoCodes.Find(p => string.Equals(p.Code, x.PromoCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (promo == null) return CartJson(s, c.Me(), $"The code {x.PromoCode} is not valid.");
            c.Me().CartPromo = promo.Code;
            return CartJson(s, c.Me());
        });
        my.MapDelete("/cart/promocode", (HttpContext c) =>
        {
            c.Me().CartPromo = null;
            return CartJson(s, c.Me());
        });
        my.MapPost("/cart/pay-free", (HttpContext c) =>
        {
            var o = NewOrder(s, c.Me());
            if (o.Total > 0) throw new ApiError("This order needs a payment.");
            s.Orders.Add(o);
            CompleteOrder(s, o);
            return true;
        });
        my.MapPost("/cart/payment", (HttpContext c) =>
        {
            var o = NewOrder(s, c.Me());
            if (o.Total <= 0) throw new ApiError("Nothing to pay for this order.");
            s.Orders.Add(o);
            var p = NewPayment(s, c.Me(), "cart", o.Total, o.Id);
            return new { PaymentOptions = PaymentOptions(c, p), Bookings = (object)null, ExpiryDate = (DateTime?)p.Expires };
        });
        my.MapGet("/orders", (HttpContext c, int? limit, int? offset) =>
        {
            var u = c.Me();
            var list = s.Orders.Where(o => o.UserId == u.Id && (o.Complete || s.Payments.Any(p => p.OrderId == o.Id && p.Status == "Open")))
                .OrderByDescending(o => o.Date).ToList();
            var take = limit ?? s.OrdersPageSize;
            return new
            {
                Meta = new { Limit = take, Offset = offset ?? 0, Total = list.Count },
                Objects = list.Skip(offset ?? 0).Take(take).Select(o => new
                {
                    o.Id, Amount = s.Price(o.Total), AmountVatPaid = s.Price(Math.Round(o.Total / 6, 2)), Discount = s.Price(o.Discount),
                    o.Complete, o.Date, Tickets = s.Issued.Where(t => o.Tickets.Contains(t.Id)).Select(t => MyTicketJson(s, u, t)),
                    BusPass = (object)null, Pending = (bool?)!o.Complete
                }),
                UserHasImage = (bool?)(u.ImageBytes != null)
            };
        });

        // The card-payment page: a billing stand-in that takes no money. It sends the browser to the
        // cancel address unless a test has marked the payment paid.
        app.MapGet("/pay/{token}", (string token, string success_url, string cancel_url) =>
        {
            var p = s.Payments.Find(p => p.Token == token);
            if (p == null) return Results.NotFound();
            if (p.Status != "Paid") p.Status = "Cancelled";
            var next = p.Status == "Paid" ? success_url : cancel_url;
            return next != null ? Results.Redirect(next)
                : Results.Content($"<html><body><p>Payment {(p.Status == "Paid" ? "received" : "not taken")}.</p></body></html>", "text/html");
        });

        // Test-only: the payments made, marking one paid (as the card processor would), and an operator pausing a ticket.
        app.MapGet("/test/payments", () => s.Payments.Select(p => new { p.Token, p.UserId, p.Kind, p.OrderId, p.Amount, p.Status }));
        app.MapPost("/test/payments/{token}/paid", (string token) =>
        {
            var p = s.Payments.Find(p => p.Token == token) ?? throw new ApiError("Unknown payment.");
            if (p.Status == "Paid") throw new ApiError("This payment is already paid.");
            p.Status = "Paid";
            if (p.Kind == "cart") CompleteOrder(s, s.Orders.Find(o => o.Id == p.OrderId));
            else BookingEndpoints.CompleteSession(s, s.Users.Find(u => u.Id == p.UserId));
            return new { p.Token, p.Status };
        });
        app.MapPost("/test/tickets/{code}/pause", (string code) =>
        {
            var t = s.Issued.Find(t => t.UniqueCode == code) ?? throw new ApiError("Unknown ticket.");
            t.Paused = true;
            return Results.NoContent();
        });
    }

    static GroupSeed Group(State s, int id) => s.Seed.Groups.Find(g => g.Id == id) ?? throw new ApiError("Unknown group.");

    static object GroupJson(User u, GroupSeed g) => new
    {
        g.Id, g.Name, g.Description, g.Image,
        Status = u.Groups.GetValueOrDefault(g.Id, "NotInGroup"),
        JoinOptions = new { g.Request, Code = g.Code != null }
    };

    static bool CanBuy(User u, TicketSeed t) => !t.Booking && (t.Group == null || u?.Groups.GetValueOrDefault(t.Group.Value) == "Confirmed");

    static object Catalogue(State s, HttpContext c, IEnumerable<TicketSeed> tickets, int? limit, int? offset, string category, string region, string[] tags, string fareType)
    {
        var r = s.RegionByName(region);
        var list = tickets.Where(t => !t.Booking && (r == null || t.Regions.Contains(r.Id)) && (category == null || t.Category == category)
                && (fareType == null || t.Fares.Any(f => f.Type == fareType))
                && (tags == null || tags.Length == 0 || t.Tags.Any(id => tags.Contains(id.ToString()) || tags.Contains(s.Seed.Tags.Find(x => x.Id == id)?.Name))))
            .ToList();
        var u = s.UserOf(c);
        return new
        {
            Meta = new { Limit = limit ?? list.Count, Offset = offset ?? 0, Total = list.Count },
            Objects = list.Skip(offset ?? 0).Take(limit ?? list.Count).Select(t => TicketJson(s, t, u))
        };
    }

    /// <summary>A day of a ticket's validity window, counted from the server's today.</summary>
    static DateTime? Day(State s, int? days) => days == null ? null : s.Now.Date.AddDays(days.Value);

    public static object FareJson(State s, FareSeed f) => new { f.Id, f.Name, f.Type, Price = s.Price(f.Price), f.ValidScans, f.MaximumAvailable, f.MaximumPassengers };

    public static object TicketJson(State s, TicketSeed t, User u) => new
    {
        Url = (string)null, t.Id, t.Name, t.Content, t.Terms, t.Image, MobileImage = t.Image, t.Category, t.Colour, t.ColourSecondary,
        Fares = t.Fares.Select(f => FareJson(s, f)),
        FaresList = string.Join(", ", t.Fares.Select(f => $"{f.Name} {s.Seed.Settings.Symbol}{f.Price:0.00}")),
        CanPurchase = (bool?)CanBuy(u, t), t.MaximumAvailable, Active = (bool?)true, ValidMinutes = (int?)t.ValidMinutes, ValidLength = (int?)t.ValidLength,
        t.ExternalTicketCode, Activations = (int?)t.Activations, StartDate = Day(s, t.StartDays), EndDate = Day(s, t.EndDays),
        Tags = s.Seed.Tags.Where(x => t.Tags.Contains(x.Id)),
        Regions = s.Seed.Regions.Where(r => t.Regions.Contains(r.Id)).Select(r => new { r.Id, Name = r.DisplayName }),
        t.ValidRoutes
    };

    static Issued Mine(State s, User u, Func<Issued, bool> which) =>
        s.Issued.FirstOrDefault(t => t.OwnerId == u.Id && which(t)) ?? throw new ApiError("This ticket was not found.");

    static TicketTrip ActiveTrip(State s, Issued t) => t.Trips.LastOrDefault(x => x.Start <= s.Now && s.Now < x.Expiry);

    public static string Status(State s, Issued t) =>
        t.Cancelled ? "Cancelled" : t.Paused ? "Paused" : ActiveTrip(s, t) != null ? "Active"
        : (t.Trips.Count < t.ActivationsTotal && s.Now < t.MustActivateBefore) || t.Trips.Any(x => x.Start > s.Now) ? "Purchased" : "Expired";

    public static object MyTicketJson(State s, User me, Issued t)
    {
        var owner = s.Users.Find(u => u.Id == t.OwnerId);
        return new
        {
            Ticket = new
            {
                t.Ticket.Id, t.Ticket.Name, t.Ticket.Content, t.Ticket.Terms, t.Ticket.Image, t.Ticket.Category, t.Ticket.Colour, t.Ticket.ColourSecondary, t.Ticket.ValidRoutes,
                Fare = new { t.Fare.Id, t.Fare.Name, t.Fare.Type, Price = s.Price(t.Fare.Price) }
            },
            t.Id, Activated = t.Trips.Count > 0, ActivatedDate = t.Trips.LastOrDefault()?.ActivatedOn, ActivationAfterDate = t.ActivationAfter,
            TicketCode = t.UniqueCode, PurchasedDate = t.Purchased,
            Activations = new { Total = t.ActivationsTotal, ActivatedCount = t.Trips.Count, ActivationsRemaining = t.ActivationsTotal - t.Trips.Count },
            IsTraveller = t.OwnerId == me.Id, Traveller = owner == null ? null : s.UserJson(owner), Paused = (bool?)t.Paused,
            t.MustActivateBefore, Status = Status(s, t), Paid = (bool?)true, BusPassId = (int?)null,
            Trips = t.Trips.Select(x => new { StartDate = x.Start, ExpiryDate = x.Expiry, x.ActivatedOn, Id = (int?)x.Id })
        };
    }

    public static object TicketItemJson(State s, Issued t, int? tripId, bool issuedId = false)
    {
        var trip = t.Trips.Find(x => x.Id == tripId) ?? ActiveTrip(s, t) ?? t.Trips.LastOrDefault();
        var status = Status(s, t);
        var expiry = trip?.Expiry ?? t.MustActivateBefore;
        var refresh = new[] { s.Now.AddMinutes(s.Seed.Settings.BarcodeRefreshMinutes), expiry }.Min();
        // The barcode names the ticket, the trip and its validity window, signed so that a copy made after refreshing fails.
        var raw = $"{t.UniqueCode}|{trip?.Id}|{refresh:yyyyMMddHHmm}";
        raw += "|" + Convert.ToHexString(HMACSHA256.HashData(BarcodeKey, Encoding.UTF8.GetBytes(raw)))[..12];
        var png = Convert.ToBase64String(new PngByteQRCode(QRCodeGenerator.GenerateQrCode(raw, QRCodeGenerator.ECCLevel.M)).GetGraphic(6));
        var owner = s.Users.Find(u => u.Id == t.OwnerId);
        return new
        {
            Barcode = new { Raw = raw, Base64 = new { Uri = png, Extension = "png", FullUri = "data:image/png;base64," + png } },
            ActivatedDate = trip?.ActivatedOn ?? default, ExpiryDate = expiry, RefreshDate = refresh, ActivationAfterDate = t.ActivationAfter,
            t.UniqueCode, UsedCount = t.Trips.Count, Paid = (bool?)true,
            Activations = new { Remaining = t.ActivationsTotal - t.Trips.Count, Total = t.ActivationsTotal },
            Status = status switch { "Active" => "Activated", "Purchased" => "NotActivated", _ => status },
            Details = new
            {
                Id = issuedId ? t.Id : t.Ticket.Id, t.Ticket.Name, Fare = t.Fare.Name, Price = s.Bookings.Find(b => b.TicketId == t.Id)?.Price ?? t.Fare.Price, StartDate = (DateTime?)t.Purchased, EndDate = (DateTime?)t.MustActivateBefore,
                PrimaryColour = t.Ticket.Colour, SecondaryColour = t.Ticket.ColourSecondary, ExternalCode = t.Ticket.ExternalTicketCode,
                ValidTimes = t.ActivationsTotal, MaximumPassengers = t.Fare.MaximumPassengers ?? 1, t.Ticket.Terms, Description = t.Ticket.Content,
                Image = new { Url = t.Ticket.Image, Base64 = t.Ticket.ImageData == null ? null : new { Uri = t.Ticket.ImageData } }, t.Ticket.Category, t.Ticket.Theme, t.Ticket.Banner
            },
            User = owner == null ? null : new { owner.Id, owner.FirstName, owner.LastName, FullName = $"{owner.FirstName} {owner.LastName}".Trim(), Image = new { Url = owner.Image, Base64 = owner.ImageBytes == null ? null : new { Uri = Convert.ToBase64String(owner.ImageBytes) } } }
        };
    }

    static (TicketSeed, FareSeed) FindFare(State s, int fareId)
    {
        var t = s.Seed.Tickets.Find(t => t.Fares.Any(f => f.Id == fareId)) ?? throw new ApiError("This ticket is not on sale.", "TicketFareId");
        return (t, t.Fares.Find(f => f.Id == fareId));
    }

    static object SetQuantity(State s, User u, int fareId, Func<int, int> quantity)
    {
        var (t, f) = FindFare(s, fareId);
        if (!CanBuy(u, t)) throw new ApiError(t.Group != null ? "This ticket is only for members of its group." : "This ticket is not on sale.");
        var line = u.Cart.Find(l => l.Fare.Id == fareId);
        var q = quantity(line?.Quantity ?? 0);
        string warning = null;
        var max = f.MaximumAvailable ?? t.MaximumAvailable;
        if (max is int m && q > m) (q, warning) = (m, $"No more than {m} of {t.Name} can be bought at once.");
        if (line == null) u.Cart.Add(line = new CartLine { Ticket = t, Fare = f });
        line.Quantity = q;
        u.Cart.RemoveAll(l => l.Quantity <= 0);
        return CartJson(s, u, null, warning);
    }

    static (decimal sub, decimal discount) Totals(State s, IEnumerable<CartLine> lines, string promo)
    {
        var sub = lines.Sum(l => l.Fare.Price * l.Quantity);
        var pct = s.Seed.PromoCodes.Find(p => p.Code == promo)?.Percent ?? 0;
        return (sub, Math.Round(sub * pct / 100, 2));
    }

    static object CartJson(State s, User u, string promoMessage = null, string warning = null)
    {
        var (sub, discount) = Totals(s, u.Cart, u.CartPromo);
        var promo = s.Seed.PromoCodes.Find(p => p.Code == u.CartPromo);
        return new
        {
            OrderId = 0, OrderTotal = s.Price(sub - discount), SubTotal = s.Price(sub), DiscountTotal = s.Price(discount),
            Details = u.Cart.Select(l => new { l.Fare.Id, Ticket = TicketJson(s, l.Ticket, u), Fare = FareJson(s, l.Fare), l.Quantity }),
            Quantity = u.Cart.Sum(l => l.Quantity), WarningMessage = warning,
            PromoCode = promoMessage != null ? new { Id = (int?)null, Applied = false, Message = promoMessage }
                : promo == null ? null : new { Id = (int?)s.Seed.PromoCodes.IndexOf(promo), Applied = true, Message = $"{promo.Code}: {promo.Percent}% off" }
        };
    }

    static Order NewOrder(State s, User u)
    {
        if (u.Cart.Count == 0) throw new ApiError("Your cart is empty.");
        var (sub, discount) = Totals(s, u.Cart, u.CartPromo);
        return new Order { Id = s.NextId(), UserId = u.Id, Date = s.Now, Lines = u.Cart.Select(l => new CartLine { Ticket = l.Ticket, Fare = l.Fare, Quantity = l.Quantity }).ToList(), SubTotal = sub, Discount = discount };
    }

    public static Payment NewPayment(State s, User u, string kind, decimal amount, int? orderId = null)
    {
        var p = new Payment { Token = State.Code(12), UserId = u.Id, Kind = kind, OrderId = orderId, Amount = amount, Expires = s.Now.AddMinutes(30) };
        s.Payments.Add(p);
        return p;
    }

    public static object PaymentOptions(HttpContext c, Payment p) => new
    {
        PaymentUrl = $"{c.BaseUrl()}/pay/{p.Token}", SuccessUrl = (string)null, CancelUrl = (string)null, p.Token, IsValid = true, Message = (string)null
    };

    public static Issued Issue(State s, string ownerId, TicketSeed t, FareSeed f, int? orderId)
    {
        var issued = new Issued
        {
            Id = s.NextId(), UniqueCode = State.Code(5), OwnerId = ownerId, Ticket = t, Fare = f, OrderId = orderId,
            Purchased = s.Now, MustActivateBefore = s.Now.AddDays(t.ValidLength), ActivationsTotal = t.Activations,
            ActivationAfter = Day(s, t.StartDays) is DateTime start && start > s.Now ? start : null
        };
        s.Issued.Add(issued);
        return issued;
    }

    /// <summary>A paid (or free) order issues its tickets, empties the cart and tells the user.</summary>
    static void CompleteOrder(State s, Order o)
    {
        var u = s.Users.Find(u => u.Id == o.UserId);
        o.Complete = true;
        foreach (var l in o.Lines)
            for (int i = 0; i < l.Quantity; i++)
                o.Tickets.Add(Issue(s, u.Id, l.Ticket, l.Fare, o.Id).Id);
        (u.Cart, u.CartPromo) = ([], null);
        s.Notify(u, "Ticket", "TicketPurchase", "Thank you for your order",
            $"<p>Order {o.Id}: {string.Join(", ", o.Lines.Select(l => $"{l.Quantity} x {l.Ticket.Name} ({l.Fare.Name})"))}, {s.Seed.Settings.Symbol}{o.Total:0.00}.</p>");
    }
}
