/*
 * Drives ticket jobs from the phone against a server run in process: catalogue search and filters,
 * ticket schemes, fares, the cart and promo codes, card and free checkout, My tickets and its
 * expired list, activation, pausing, gifting, booking e-tickets and order history. Each test
 * starts from SignedInAsync, which registers the account, completes its profile through the API
 * and signs in on the phone. The server's test routes move its clock, mark payments paid, pause
 * tickets and read the outbox and payments, so states that take time or another party are made
 * directly.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using PelriTia.Models;
using PelriTia.Tests.Phone;
using PelriTia.Views.Payment;
using Xunit;

namespace PelriTia.Tests.Tickets;

/// <summary>Jobs E1-E11 and F1, run from the phone against the stand-in server.</summary>
[Collection(PhoneCollection.Name)]
public class TicketsJobsTests
{
    /// <summary>
    /// Used both to sign in on the phone and for the account's direct API calls.
    /// </summary>
    const string Email = "ann@example.com", Password = "secret12";

    /// <summary>A new phone in the Northvale region, with Ann signed in (her profile, photo included, is complete); <paramref name="serverArgs"/> are server settings.</summary>
    static async Task<PhoneApp> SignedInAsync(params string[] serverArgs)
    {
        // serverArgs reach the server host, e.g. F1's page size.
        var app = await PhoneApp.StartAsync(null, null, serverArgs);
        app.Do("tap Northvale");
        await app.RegisterAsync(Email, Password, "Ann", "Lee");
        (await (await AnnAsync(app)).PutAsJsonAsync("/api/account/me", new { Image = Convert.ToBase64String([0x89, 0x50, 0x4E, 0x47]) })).EnsureSuccessStatusCode();
        // Sign in is reached from the Main tab.
        app.Do("go ///Main");
        app.Do("tap Sign in");
        Assert.Contains("Sign out", app.LogIn(Email, Password));
        return app;
    }

    /// <summary>Ann's own calls to the server, as another device of hers would make them.</summary>
    static Task<HttpClient> AnnAsync(PhoneApp app) => app.SignedInClientAsync(Email, Password);

    /// <summary>Runs a command of the shown page's view model, as a gesture the phone has no word for would.</summary>
    static async Task<string> RunAsync<T>(PhoneApp app, Func<T, Task> command)
    {
        // The shown page's binding context is cast to T, so T must be that page's view model; the
        // command runs on the main thread because it touches UI state.
        await MainThread.InvokeOnMainThreadAsync(() => command((T)Shell.Current.CurrentPage.BindingContext));
        // "show" reads the screen again after the command.
        return app.Do("show");
    }

    /// <summary>The free Community Pass, claimed from the catalogue filtered to free tickets; the phone is then on My tickets.</summary>
    static string ClaimFreePass(PhoneApp app)
    {
        // Filtered to free tickets, the pass's "Buy a ticket" claims it at no cost.
        app.Do("go ///BuyTickets");
        app.Do("tap Filter");
        app.Do("tap Free");
        return app.Do("tap Buy a ticket");
    }

    static string Activate(PhoneApp app)
    {
        // The first tap opens the confirmation; the second confirms and opens the mticket, as E7
        // checks.
        app.Do("tap Activate Ticket");
        return app.Do("tap Activate");
    }

    [Fact]
    public async Task E1_browse_search_filter_and_claim_a_free_ticket()
    {
        await using var app = await SignedInAsync();
        var catalogue = app.Do("go ///BuyTickets");
        Assert.Contains("Northvale Day", catalogue);
        Assert.DoesNotContain("Southmere Day", catalogue);
        Assert.Contains("(View Fares)", catalogue);

        // Search narrows the list to fares matching the typed text.
        var found = app.Do("enter Search 10");
        Assert.Contains("Northvale 10 Journeys", found);
        Assert.DoesNotContain("Northvale Day", found);
        // Clears the search so the filter alone decides the next list.
        app.Do("enter Search \"\"");

        app.Do("tap Filter");
        var free = app.Do("tap Free");
        Assert.Contains("Community Pass - Free", free);
        Assert.DoesNotContain("Northvale Day", free);

        var mine = app.Do("tap Buy a ticket");
        Assert.Contains("(//MyTickets)", mine);
        Assert.Contains("Community Pass", mine);
        Assert.Contains("Activate Ticket", mine);
    }

    [Fact]
    public async Task E2_join_a_ticket_scheme_by_code_and_see_its_tickets()
    {
        await using var app = await SignedInAsync();
        Assert.Contains("Not in a group", app.Do("go ///GroupTickets"));
        app.Do("enter \"Enter code\" WRONG");
        // A wrong code is refused and the user stays outside any group.
        Assert.Contains("Not in a group", app.Do("tap Enter Group"));
        app.Do("back");

        app.Do("enter \"Enter code\" NVU2025");
        Assert.Contains("Confirmed", app.Do("tap Enter Group"));
        var tickets = app.Do("tap See Tickets");
        Assert.Contains("(//GroupTickets/BuyGroupTickets)", tickets);
        Assert.Contains("Student Term Pass - Student", tickets);
        Assert.Contains("(Buy a ticket)", tickets);
    }

    [Fact]
    public async Task E3_choose_a_fare_on_the_ticket_detail()
    {
        await using var app = await SignedInAsync();
        app.Do("go ///BuyTickets");
        var detail = app.Do("tap View Fares");
        Assert.Contains("/TicketDetail)", detail);
        Assert.Contains("Child", detail);

        // Picking a fare goes straight to the cart at that fare's price.
        var cart = app.Do("tap Child");
        Assert.Contains("/Cart)", cart);
        Assert.Contains("£2.20", cart);
    }

    [Fact]
    public async Task E4_cart_quantity_and_promo_codes()
    {
        await using var app = await SignedInAsync();
        app.Do("go ///BuyTickets");
        app.Do("tap View Fares");
        app.Do("tap Adult");
        // Three adults at £4.50 make £13.50.
        Assert.Contains("£13.50", app.Do("pick Quantity 3"));

        app.Do("enter \"Promo code\" NOPE");
        var refused = app.Do("tap APPLY");
        Assert.Contains("The code NOPE is not valid.", refused);
        // A refused code leaves the total as it was.
        Assert.Contains("£13.50", refused);

        app.Do("enter \"Promo code\" SAVE10");
        var applied = app.Do("tap APPLY");
        // SAVE10 takes 10% off: £13.50 − £1.35 = £12.15.
        Assert.Contains("£12.15", applied);
        Assert.Contains("£13.50", app.Do("tap REMOVE PROMOCODE"));
        Assert.DoesNotContain("Adult", app.Do("tap trash"));
    }

    [Fact]
    public async Task E5_card_payment_the_billing_stand_in_leaves_unpaid_is_cancelled()
    {
        await using var app = await SignedInAsync();
        app.Do("go ///BuyTickets");
        app.Do("tap View Fares");
        app.Do("tap Adult");
        Assert.Contains("(PAY WITH CARD)", app.Do("tap Proceed to Checkout"));
        Assert.Contains("web: " + app.ServerUrl + "/pay/", app.Do("tap PAY WITH CARD"));

        // Returning from the payment page with the payment left unpaid records it as cancelled,
        // and no ticket is issued.
        var back = app.Do("tap web");
        Assert.Contains("/Cart/Checkout)", back);
        var payments = await app.Server.GetFromJsonAsync<JsonArray>("/test/payments");
        Assert.Equal("Cancelled", (string)payments!.Single()!["Status"]);
        Assert.DoesNotContain("Northvale Day", app.Do("go ///MyTickets"));
    }

    [Fact]
    public async Task E5_a_free_cart_is_paid_at_checkout_without_the_payment_page()
    {
        await using var app = await SignedInAsync();
        ClaimFreePass(app);
        Activate(app);
        // After 61 minutes on the server's clock the activated pass is listed as expired, and "Buy
        // again" from that list refills the cart with it.
        await app.Server.PostAsync("/test/clock?minutes=61", null);
        app.Do("go ///MyTickets");
        app.Do("refresh");
        app.Do("tap switch");
        app.Do("tap Buy again");
        app.Do("tap Proceed to Checkout");

        // Runs the card payment command directly: for a free cart it completes with no payment
        // record, and the new pass awaits activation.
        await RunAsync<CheckoutViewModel>(app, vm => vm.PayWithCardCommand.ExecuteAsync(null));
        Assert.Empty((await app.Server.GetFromJsonAsync<JsonArray>("/test/payments"))!);
        app.Do("go ///MyTickets");
        Assert.Contains("Activate Ticket", app.Do("tap switch"));
    }

    [Fact]
    public async Task E6_my_tickets_grouped_with_expired_apart_also_on_refresh()
    {
        await using var app = await SignedInAsync();
        var mine = ClaimFreePass(app);
        // A ticket just claimed is grouped under "Purchased just now".
        Assert.Contains("- Purchased just now", mine);

        // The switch shows the expired list, which keeps the unexpired pass out, also after a
        // refresh.
        var expired = app.Do("tap switch");
        Assert.Contains("== Expired", expired);
        Assert.DoesNotContain("Community Pass", expired);
        Assert.DoesNotContain("Community Pass", app.Do("refresh"));
        Assert.Contains("Community Pass", app.Do("tap switch"));
    }

    [Fact]
    public async Task E7_activate_a_ticket_to_its_mticket()
    {
        await using var app = await SignedInAsync();
        ClaimFreePass(app);
        Assert.Contains("(Activate)", app.Do("tap Activate Ticket"));
        var mticket = app.Do("tap Activate");
        Assert.Contains("(//MyTickets/MTicket)", mticket);
        Assert.Contains("Ann Lee", mticket);
        Assert.Contains("Expires", mticket);
    }

    [Fact]
    public async Task A_ticket_valid_from_next_week_shows_its_dates_and_cannot_be_activated_until_then()
    {
        await using var app = await SignedInAsync();
        // The server's clock at noon of the test's own day, so that next week is the same day for both across midnight.
        var now = DateTime.Now;
        (await app.Server.PostAsync($"/test/clock?minutes={(int)(now.Date.AddHours(12) - now).TotalMinutes}", null)).EnsureSuccessStatusCode();
        // The fare is valid from seven days after the test's own date.
        var start = now.Date.AddDays(7);
        app.Do("go ///BuyTickets");
        // "#2" picks the second View Fares button on the page.
        Assert.Contains($"Valid between:\n{start:dd/MM/yyyy}\nand", app.Do("tap \"View Fares#2\""));
        app.Do("tap Adult");
        app.Do("tap Proceed to Checkout");
        app.Do("tap PAY WITH CARD");
        // The payment is marked paid on the server before the browser returns to the app.
        var payment = (await app.Server.GetFromJsonAsync<JsonArray>("/test/payments"))!.Single()!;
        (await app.Server.PostAsync($"/test/payments/{payment["Token"]}/paid", null)).EnsureSuccessStatusCode();
        var mine = app.Do("tap web");
        Assert.Contains("Northvale 10 Journeys", mine);
        // The ticket shows when it becomes usable and offers no activation before then.
        Assert.Contains($"Ticket cannot be activated until {start:d}", mine);
        Assert.DoesNotContain("Activate Ticket", mine);
    }

    [Fact]
    public async Task E8_resume_a_paused_ticket_and_buy_an_expired_one_again()
    {
        await using var app = await SignedInAsync();
        // The ticket's code is the ten characters after "Ticket ID : " on My tickets.
        var code = ClaimFreePass(app).Split("Ticket ID : ")[1][..10];
        await app.Server.PostAsync($"/test/tickets/{code}/pause", null);
        // A server-side pause shows after refresh; Resume and Yes put the ticket back to awaiting
        // activation.
        Assert.Contains("Your ticket is paused", app.Do("refresh"));
        app.Do("tap Resume");
        Assert.Contains("Activate Ticket", app.Do("tap Yes"));

        Activate(app);
        await app.Server.PostAsync("/test/clock?minutes=61", null);
        app.Do("go ///MyTickets");
        app.Do("refresh");
        Assert.Contains("Community Pass", app.Do("tap switch"));
        var cart = app.Do("tap Buy again");
        Assert.Contains("/Cart)", cart);
        Assert.Contains("Community Pass", cart);
    }

    [Fact]
    public async Task E9_mticket_shows_its_qr_and_terms()
    {
        await using var app = await SignedInAsync();
        ClaimFreePass(app);
        // Ann's photo, then the QR code.
        Assert.Equal(2, Activate(app).Split("image: stream").Length - 1);
        // "#2" taps the second image, the QR code, which opens the view for the reader.
        Assert.Contains("Present To Reader", app.Do("tap stream#2"));
        app.Do("back");
        Assert.Contains("One per customer.", app.Do("tap T+C"));
    }

    [Fact]
    public async Task E10_gift_a_ticket_to_a_friend()
    {
        await using var app = await SignedInAsync();
        ClaimFreePass(app);
        app.Do("tap GIFT");
        app.Do("tap ADD FRIEND");
        app.Do("enter \"First name\" Bob");
        app.Do("enter \"Last name\" Ray");
        app.Do("enter \"Email address\" bob@example.com");
        app.Do("tap OK");
        app.Do("tap OK");

        // SELECT gives the ticket to the friend just added.
        Assert.Contains("Your ticket has been gifted to Bob Ray!", app.Do("tap SELECT"));
        // Once given away, the ticket leaves My tickets.
        Assert.DoesNotContain("Community Pass", app.Do("tap OK"));
        // The server's outbox for the friend's e-mail holds a message with this subject.
        Assert.Contains((await app.Server.GetFromJsonAsync<JsonArray>("/test/outbox?to=bob@example.com"))!, m => (string)m!["Subject"] == "Ann sent you a ticket");
    }

    [Fact]
    public async Task E11_open_the_eticket_of_a_booking()
    {
        await using var app = await SignedInAsync();
        var ann = await AnnAsync(app);
        var date = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
        // The booking is made through the API: trips two days ahead between two zones for one
        // adult, with passengers[0][id] and passengers[0][count] URL-encoded in the query; a
        // session is then opened on the first outbound trip.
        var trips = await ann.GetFromJsonAsync<JsonObject>($"/api/bookings/trips?pickupZone=NVZ1&dropoffZone=NVZ2&passengers%5B0%5D%5Bid%5D=adult&passengers%5B0%5D%5Bcount%5D=1&date={date}");
        (await ann.PostAsJsonAsync("/api/bookings/session", new { OutboundDepartureId = (string)trips!["Out"]![0]!["Id"] })).EnsureSuccessStatusCode();
        var passenger = new JsonObject { ["Id"] = "passenger-adult-1", ["Options"] = new JsonArray(new JsonObject { ["Id"] = "adult", ["Fields"] = new JsonArray(
            new JsonObject { ["Id"] = "FirstName", ["Value"] = "Ann" }, new JsonObject { ["Id"] = "LastName", ["Value"] = "Lee" }, new JsonObject { ["Id"] = "Email", ["Value"] = Email }) }) };
        // Confirming with the passenger's fields returns the payment token, which is then marked
        // paid on the server.
        var confirmed = await (await ann.PostAsJsonAsync("/api/bookings/session/confirm", new JsonObject { ["Fields"] = new JsonArray(passenger) })).Content.ReadFromJsonAsync<JsonObject>();
        await app.Server.PostAsync($"/test/payments/{confirmed!["PaymentOptions"]!["Token"]}/paid", null);

        app.Do("go ///Bookings_MyBookings");
        // The booking is opened by tapping its "REF :" label.
        app.Do("tap REF :");
        var eticket = app.Do("tap Open Ticket");
        Assert.Contains("(//Bookings_MyBookings/Booking/ETicket)", eticket);
        Assert.Contains("Booked trip", eticket);
        Assert.Contains("3.5", eticket);
        Assert.Contains("Adult: Ann Lee", eticket);
        Assert.Contains("General Hospital", eticket);
    }

    [Fact]
    public async Task F1_order_history_a_page_at_a_time_and_an_order()
    {
        // With one order per page, both orders show only after a scroll.
        await using var app = await SignedInAsync("--OrdersPageSize=1");
        ClaimFreePass(app);
        var ann = await AnnAsync(app);
        (await ann.PostAsJsonAsync("/api/cart/items", new { TicketFareId = 41, Quantity = 1 })).EnsureSuccessStatusCode();
        (await ann.PostAsync("/api/cart/pay-free", null)).EnsureSuccessStatusCode();
        // A second order was made above through the API's free payment; the first page still lists
        // one.
        var orders = app.Do("go Orders");
        Assert.Single(orders.Split("\n"), line => line.Contains("Community Pass"));
        Assert.Contains("£0.00", orders);
        // Scrolling loads the next page, adding the second order.
        Assert.Equal(2, app.Do("scroll").Split("\n").Count(line => line.Contains("Community Pass")));

        var order = app.Do("tap Community Pass");
        Assert.Contains("(//MyTickets/Orders/Order)", order);
        Assert.Contains("You paid £0.00", order);
        // From an order, the user can go back to My tickets.
        Assert.Contains("(//MyTickets)", app.Do("tap View In My Tickets"));
    }
}
