/*
 * Drives the phone app through text commands such as go, tap, enter, pick, back, show and token,
 * each of which returns the screen text that the asserts search. The server side is checked
 * through app.Server's /test endpoints and through an HttpClient signed in as Ann. Each job calls
 * StartAsync first and, where it needs an account, SignInAsync next. The jobs share the
 * PhoneCollection xUnit collection, so they do not run in parallel with each other. The second
 * class checks the notification template selector directly, with no phone involved.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.TemplateSelectors;
using PelriTia.Tests.Phone;
using Xunit;

namespace PelriTia.Tests.Info;

/// <summary>Jobs H1, H3-H6, I1-I3 and J1, run from the phone against the stand-in server.</summary>
[Collection(PhoneCollection.Name)]
public class InfoJobsTests
{
    /// <summary>
    /// SignInAsync and AnnAsync use the same pair, so the phone and the direct HTTP calls act on
    /// one account.
    /// </summary>
    const string Email = "ann@example.com", Password = "secret1";

    /// <summary>A new phone in the Northvale region.</summary>
    static async Task<PhoneApp> StartAsync()
    {
        var app = await PhoneApp.StartAsync();
        app.Do("tap Northvale");
        return app;
    }

    /// <summary>Ann has an account on the server (it sends her a welcome notification) and signs in on the phone.</summary>
    static async Task SignInAsync(PhoneApp app)
    {
        // The account is made on the server directly, and then the sign-in form is driven on the
        // phone, so the login screen itself is part of the test.
        await app.RegisterAsync(Email, Password, "Ann", "Lee");
        app.Do("go ///Main");
        app.Do("tap Sign in");
        // Seeing Sign out on the screen that follows the login is the proof that the session
        // began.
        Assert.Contains("Sign out", app.LogIn(Email, Password));
    }

    /// <summary>Ann's own calls to the server, as another device of hers would make them.</summary>
    static Task<HttpClient> AnnAsync(PhoneApp app) => app.SignedInClientAsync(Email, Password);

    [Fact]
    public async Task H1_service_updates_and_one_update()
    {
        await using var app = await StartAsync();
        // A route starting with /// is an absolute Shell route, so this jumps straight to the page
        // whatever screen was showing before.
        Assert.Contains("Extra Flex trips on match days", app.Do("go ///Company_ServiceUpdates"));
        var update = app.Do("tap Park Road");
        Assert.Contains("Company_ServiceUpdates_Item", update);
        Assert.Contains("Until further notice", update);
        // The update's body is shown as HTML content in a web view, going by the web: html line on
        // the screen.
        Assert.Contains("web: html", update);
    }

    [Fact]
    public async Task H3_documents_and_a_document_group()
    {
        await using var app = await StartAsync();
        Assert.Contains("About the app", app.Do("go ///Company_DocumentsAndInformation"));
        var group = app.Do("tap Travel information");
        Assert.Contains("What you need to know before you travel.", group);
        Assert.Contains("Lost property", group);
        // The document opens in the device browser at the PDF's address instead of on a page in
        // the app.
        Assert.Contains("> browser: https://www.northvale-buses.example/fares.pdf", app.Do("tap Fares guide"));
    }

    [Fact]
    public async Task H4_help_sends_a_support_request_but_not_an_empty_one()
    {
        await using var app = await StartAsync();
        app.Do("go ///CompanyHelp");
        // With every field blank the send is refused with an alert, and back dismisses that alert
        // before the form is filled in.
        Assert.Contains("Form incomplete", app.Do("tap SEND MESSAGE"));
        app.Do("back");
        app.Do("pick \"How can we help\" App");
        app.Do("enter \"First Name\" Ann");
        app.Do($"enter \"Email address\" {Email}");
        app.Do("enter \"Supporting information\" The timetable is wrong");
        Assert.Contains("> snackbar: Thank you for your feedback", app.Do("tap SEND MESSAGE"));
        // Assert.Single means the refused blank send reached no one, and only the filled-in
        // message did.
        var outbox = await app.Server.GetFromJsonAsync<JsonArray>("/test/outbox?to=support");
        Assert.Equal("The timetable is wrong", (string)Assert.Single(outbox!)!["Body"]);
    }

    [Fact]
    public async Task H5_contact_us_opens_phone_mail_and_web()
    {
        await using var app = await StartAsync();
        Assert.Contains("Monday to Friday 08:00-18:00", app.Do("go ///Company_Contact"));
        // tap is given only part of the visible text, here the start of the number and of the
        // address.
        Assert.Contains("> phone: +44 1632 960001", app.Do("tap +44 1632"));
        Assert.Contains("> email: to hello@northvale-buses.example", app.Do("tap hello@"));
        Assert.Contains("> browser: https://www.northvale-buses.example", app.Do("tap Website"));
    }

    [Fact]
    public async Task H6_terms_link()
    {
        await using var app = await StartAsync();
        app.Do("go ///Main");
        app.Do("tap Sign in");
        // The terms link carries a packageName query parameter.
        Assert.Contains("/terms?packageName=", app.Do("tap I agree to the terms"));
    }

    [Fact]
    public async Task I1_inbox_and_where_each_kind_leads()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        // Subscribing to the X1 makes the server send its update about the X1.
        (await (await AnnAsync(app)).PostAsJsonAsync("/api/notifications/subscriptions", new { GroupName = "X1", Action = "Service" })).EnsureSuccessStatusCode();

        app.Do("go ///Main");
        var inbox = app.Do("tap Notifications");
        // The inbox lists the newer X1 update above the welcome notification.
        Assert.True(inbox.IndexOf("X1: Park Road stop closed") < inbox.IndexOf("Welcome"), "newest first");
        var welcome = app.Do("tap Welcome");
        // The welcome notification opens the Notifications/Notification page, while the X1 update
        // opens the same service-update page that H1 reaches.
        Assert.Contains("/Notifications/Notification)", welcome);
        Assert.Contains("web: html", welcome);
        app.Do("back");
        Assert.Contains("Until further notice", app.Do("tap X1: Park Road"));
    }

    [Fact]
    public async Task I2_subscribe_list_and_unsubscribe()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("go ///Services");
        // The command is taken from the app's own data service and run on the main thread, just as
        // a button on the Services page would run it; show then reads the screen without acting.
        var x1 = PelriTiaApp.serviceProvider.GetRequiredService<IDataManagementService>().RichServices.First(s => s.LineName == "X1");
        await MainThread.InvokeOnMainThreadAsync(() => x1.ToggleSubscriptionCommand.ExecuteAsync(null));
        Assert.Contains("> snackbar: You have been subscribed to this service", app.Do("show"));

        app.Do("go ///Main");
        app.Do("tap Notifications");
        var subscriptions = app.Do("tap Settings & Info");
        // The settings screen lists both the Service group and the X1 line, and tapping a line
        // there unsubscribes from it.
        Assert.Contains("- Service", subscriptions);
        Assert.Contains("- X1", subscriptions);
        Assert.Contains("> snackbar: Unsubscribed", app.Do("tap X1"));
        var left = await (await AnnAsync(app)).GetFromJsonAsync<JsonObject>("/api/notifications/subscriptions");
        // The server's own list must be empty afterwards, so the unsubscribe reached the server
        // and did more than change the screen.
        Assert.Empty(left!["Objects"]!.AsArray());
    }

    [Fact]
    public async Task I3_push_token_sent_on_sign_in_and_on_a_new_token()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        var tokens = await app.Server.GetFromJsonAsync<string[]>($"/test/push-tokens?email={Email}");
        // Signing in registers exactly one push token.
        Assert.Single(tokens!);
        app.Do("token NEW-TOKEN");
        // A new token replaces the old one on the server rather than being added beside it.
        Assert.Equal(["NEW-TOKEN"], await app.Server.GetFromJsonAsync<string[]>($"/test/push-tokens?email={Email}"));
    }

    [Fact]
    public async Task J1_add_a_friend_once_with_a_bad_email_list_and_remove()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("go ///Main");
        app.Do("tap Friends");
        app.Do("tap ADD FRIEND");
        app.Do("enter \"First name\" Bob");
        app.Do("enter \"Last name\" Day");
        var bad = app.Do("enter \"Email address\" bob-at-example");
        Assert.Contains("This Email address is invalid", bad);
        // A malformed address both shows the error and keeps OK disabled, so no friend can be
        // added until it is fixed.
        Assert.Contains("(OK, disabled)", bad);
        app.Do("enter \"Email address\" bob@example.com");
        Assert.Contains("Friend added!", app.Do("tap OK"));
        var list = app.Do("back");
        Assert.Contains("bob@example.com", list);
        Assert.Contains("> snackbar: Friend removed!", app.Do("tap REMOVE FRIEND"));
        // app.Screen is the screen text after the removal, so the friend is gone from the list and
        // not only announced as removed.
        Assert.DoesNotContain("bob@example.com", app.Screen);
    }
}

/// <summary>Which card the notifications inbox draws for each kind, and the plainer card when a kind's details are missing.</summary>
public class NotificationTemplateSelectorTests
{
    /// <summary>
    /// The details column names which parts of the metadata to fill in. A kind that lacks the part
    /// its card needs falls back to General, and an Account notification gets Unknown.
    /// </summary>
    [Theory]
    [InlineData(NotificationType.BusScan, NotificationEvent.ScanOnBus, "user,stop", "BusScanOn")]
    [InlineData(NotificationType.BusScan, NotificationEvent.ScanOffBus, "user,stop", "BusScanOff")]
    [InlineData(NotificationType.BusScan, NotificationEvent.ScanOnBus, "user", "General")]
    [InlineData(NotificationType.Contact, NotificationEvent.BookACoach, "", "BookACoachContact")]
    [InlineData(NotificationType.Contact, NotificationEvent.App, "", "GenericContact")]
    [InlineData(NotificationType.Booking, NotificationEvent.JourneyStarted, "booking", "JourneyStarted")]
    [InlineData(NotificationType.Booking, NotificationEvent.BookingUpdated, "booking", "Booking")]
    [InlineData(NotificationType.Booking, NotificationEvent.JourneyStarted, "", "General")]
    [InlineData(NotificationType.Ticket, NotificationEvent.TicketPurchase, "ticket", "Ticket")]
    [InlineData(NotificationType.Ticket, NotificationEvent.TicketPurchase, "", "General")]
    [InlineData(NotificationType.Manual, NotificationEvent.Region, "update", "Region")]
    [InlineData(NotificationType.Manual, NotificationEvent.General, "update", "ServiceUpdate")]
    [InlineData(NotificationType.Manual, NotificationEvent.General, "", "General")]
    [InlineData(NotificationType.Account, NotificationEvent.Other, "", "Unknown")]
    public void Each_kind_gets_its_card(NotificationType type, NotificationEvent evt, string details, string card)
    {
        var selector = new NotificationTemplateSelector();
        // Only the properties declared on the selector itself are filled. Each one gets a template
        // whose Label names its slot, so a slot named BusScanOnTemplate yields BusScanOn. Each
        // loop pass gets its own slot variable, so each lambda keeps its own name.
        foreach (var slot in typeof(NotificationTemplateSelector).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
            slot.SetValue(selector, new DataTemplate { LoadTemplate = () => new Label { Text = slot.Name.Replace("Template", "") } });
        var item = new NotificationItem
        {
            Type = type,
            Event = evt,
            Details = new NotificationItemMetaData
            {
                User = details.Contains("user") ? new UserModel() : null,
                Stop = details.Contains("stop") ? new Stop() : null,
                Booking = details.Contains("booking") ? new BookingResponseModel() : null,
                Ticket = details.Contains("ticket") ? new DetailModel() : null,
                ServiceUpdate = details.Contains("update") ? new RssModelModel() : null,
            }
        };
        // CreateContent runs the chosen template's LoadTemplate, so the Label's text shows which
        // slot was picked.
        Assert.Equal(card, ((Label)selector.SelectTemplate(item, null).CreateContent()).Text);
    }
}
