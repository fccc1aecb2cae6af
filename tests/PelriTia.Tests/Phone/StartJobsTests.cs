using Microsoft.Extensions.DependencyInjection;
using PelriTia.Services;
using Xunit;

namespace PelriTia.Tests.Phone;

/// <summary>Jobs S1 and S2, run from the phone against the stand-in server, and the shell's gates they rest on.</summary>
[Collection(PhoneCollection.Name)]
public class StartJobsTests
{
    const string Email = "sam@example.com", Password = "secret1";

    /// <summary>A new phone in the Northvale region, where Sam, who has an account, signs in; the app is left on Account.</summary>
    static async Task<PhoneApp> SignedInAsync()
    {
        var app = await PhoneApp.StartAsync();
        await app.RegisterAsync(Email, Password, "Sam", "Roe");
        foreach (var step in new[] { "tap Northvale", "go ///Main", "tap Sign in" })
            app.Do(step);
        Assert.Contains("Sign out", app.LogIn(Email, Password));
        return app;
    }

    [Fact]
    public async Task S1_a_new_phone_chooses_its_region_then_opens_Home_and_the_flyout_lists_what_is_switched_on()
    {
        await using var app = await PhoneApp.StartAsync(new Dictionary<string, string> { ["settings"] = """["FEATURE_TICKETS", "FEATURE_MY_TICKETS"]""" });
        Assert.Contains("(//Home/Company_Regions) ==", app.Screen);
        Assert.Contains("== northvale (//Home) ==", app.Do("tap Northvale"));
        var flyout = app.Do("flyout");
        Assert.Contains("Buy Tickets", flyout);
        Assert.Contains("Help", flyout);
        Assert.DoesNotContain("Journey Planner", flyout);
        Assert.DoesNotContain("My Tickets", flyout);
        app.Restart();
        Assert.Contains("== northvale (//Home) ==", app.Screen);
    }

    [Fact]
    public async Task S2_app_links_lead_where_their_address_says()
    {
        await using var app = await SignedInAsync();
        var portal = app.ServerUrl + "/portal/app";
        Assert.Contains("(//MyTickets) ==", app.Do($"link {portal}/tickets"));
        Assert.Contains("(//Home/Cart) ==", app.Do($"link {portal}/cart"));
        Assert.Contains("(//Bookings_MyBookings) ==", app.Do($"link {portal}/bookings"));
        Assert.Contains("== Reset Password (//Bookings_MyBookings/Authentication_ResetPassword) ==", app.Do($"link {portal}/reset-password?userId=7&token=abc"));
    }

    /// <summary>The browser's way back from a wallet payment: cancelled leaves the user where they are and ends the payment; paid goes on where the cart said.</summary>
    [Fact]
    public async Task S2_payment_links_end_a_wallet_payment()
    {
        await using var app = await SignedInAsync();
        var portal = app.ServerUrl + "/portal/app";
        var navigation = PelriTiaApp.serviceProvider.GetRequiredService<INavigationService>();
        navigation.RedirectRouteAfterPaying = "///MyTickets";
        await navigation.PayWithWalletAsync(app.ServerUrl + "/pay/1");
        Assert.Contains("(//Main) ==", app.Do($"link {portal}/paymentCancelled"));
        Assert.Contains("(//Main) ==", app.Do($"link {portal}/paymentSuccess"));
        await navigation.PayWithWalletAsync(app.ServerUrl + "/pay/2");
        Assert.Contains("(//MyTickets) ==", app.Do($"link {portal}/paymentSuccess"));
    }

    [Fact]
    public async Task S2_a_push_shows_a_notification_and_its_tap_leads_where_its_action_says()
    {
        await using var app = await SignedInAsync();
        var screen = app.Do("push subject=Hello message=\"Nothing to open\"");
        Assert.Contains("> notification: Hello: Nothing to open", screen);
        Assert.Contains("(//Main) ==", screen);
        Assert.Contains("(//Main/Notifications) ==", app.Do("push actionView=notifications subject=Change message=\"The X1 runs every 20 minutes\""));
        Assert.Contains("(//Bookings_MyBookings) ==", app.Do("push actionView=bookings title=Bookings body=Changed"));
        Assert.Contains("(//Bookings_MyBookings/Booking/", app.Do("push actionView=booking id=1 subject=Booking message=Moved"));
        app.Do("back");
        Assert.Contains("Booking 7", app.Do("push actionView=rateBooking bookingId=7 title=\"Rate your trip\" body=Thanks"));
        Assert.Contains("Booking 8", app.Do("push actionView=rateBooking bookingId=8"));
    }

    /// <summary>Signed out, the links to tickets and the cart are dropped.</summary>
    [Fact]
    public async Task Signed_out_ticket_and_cart_links_are_dropped()
    {
        await using var app = await PhoneApp.StartAsync();
        app.Do("tap Northvale");
        Assert.Contains("(//Home) ==", app.Do($"link {app.ServerUrl}/portal/app/tickets"));
        Assert.Contains("(//Home) ==", app.Do($"link {app.ServerUrl}/portal/app/cart"));
    }

    /// <summary>Without a region only back is let through; a navigation to the page shown is cancelled.</summary>
    [Fact]
    public async Task The_shell_sends_a_phone_without_a_region_to_the_region_choice_and_cancels_going_where_it_is()
    {
        await using var app = await PhoneApp.StartAsync();
        Assert.Contains("(//Home) ==", app.Do("back"));
        app.Do("flyout");
        Assert.Contains("(//Home/Company_Regions) ==", app.Do("tap Services"));
        app.Do("tap Northvale");
        app.Do("go Authentication_Login");
        Assert.Contains("(//Home/Authentication_Login) ==", app.Do("go Authentication_Login"));
    }

    [Fact]
    public async Task With_several_companies_the_company_choice_comes_first_and_back_does_not_leave_it()
    {
        await using var app = await PhoneApp.StartAsync(new Dictionary<string, string> { ["settings"] = """["FEATURE_MULTI_COMPANY"]""" });
        Assert.Contains("(//Home/Company_Choose) ==", app.Screen);
        // Home's actions stay on Home, not on the page pushed over it.
        Assert.DoesNotContain("toolbar:", app.Screen);
        Assert.Contains("(//Home/Company_Choose) ==", app.Do("back"));
    }
}
