/*
 * Drives the account features end to end. Each test in the first class starts a phone app against
 * the loopback server and sends the same text commands a user would give (tap, enter, go, back,
 * link). It asserts on the screen text each command returns, then checks what the server stored
 * through a separate signed-in HTTP client or the server's test endpoints, such as the outbox. The
 * helpers build on each other: StartAsync picks the region, RegisterAsync creates the account on
 * the server, LogIn drives the sign-in page and SignInAsync chains the last two. The second class
 * checks form and model rules directly, with no phone.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Firebase.RemoteConfig;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.Tests.Phone;
using PelriTia.Views.Account;
using PelriTia.Views.Region;
using PelriTia.Views.Registration;
using Phone;
using SkiaSharp;
using Xunit;

namespace PelriTia.Tests.Account;

/// <summary>Jobs A1, A2 and B1-B12, run from the phone against the stand-in server.</summary>
[Collection(PhoneCollection.Name)]
public class AccountJobsTests
{
    /// <summary>
    /// Shared by every helper, so RegisterAsync, LogIn and ServerSideAsync all refer to one account
    /// unless a caller passes another password.
    /// </summary>
    const string Email = "zoe@example.org", Password = "hunter22";

    /// <summary>
    /// Remote config holds its feature flags as one JSON string: Settings("A", "B") gives
    /// {"settings": "[\"A\",\"B\"]"}, which PhoneApp.StartAsync takes as its remote values.
    /// </summary>
    static Dictionary<string, string> Settings(params string[] flags) => new() { ["settings"] = JsonSerializer.Serialize(flags) };

    /// <summary>A new phone in the Northvale region.</summary>
    static async Task<PhoneApp> StartAsync(PhoneOptions? options = null)
    {
        // A fresh install opens on the region list, so tapping a region is what brings every later
        // command to the home shell.
        var app = await PhoneApp.StartAsync(options: options);
        app.Do("tap Northvale");
        return app;
    }

    /// <summary>Zoe has an account on the server (made on another device).</summary>
    static Task RegisterAsync(PhoneApp app, string firstName = "Zoe", string lastName = "Quinn") => app.RegisterAsync(Email, Password, firstName, lastName);

    /// <summary>Account, Sign in, her e-mail and the password, terms ticked, Next.</summary>
    static string LogIn(PhoneApp app, string password)
    {
        // The absolute route resets navigation first, so the Sign in tap works whatever page the
        // previous step left open.
        app.Do("go ///Main");
        app.Do("tap Sign in");
        return app.LogIn(Email, password);
    }

    static async Task SignInAsync(PhoneApp app)
    {
        // The account is made through the server, not the registration form, so only the sign-in
        // screen is exercised; the Sign out entry proves the session took.
        await RegisterAsync(app);
        Assert.Contains("Sign out", LogIn(app, Password));
    }

    /// <summary>What the server holds for Zoe, read with her own sign-in.</summary>
    static async Task<JsonObject> ServerSideAsync(PhoneApp app, string path = "/api/account/me", string password = Password)
    {
        // A separate client with its own token, so the check does not depend on the phone's stored
        // session; a non-default password is needed after a reset.
        var client = await app.SignedInClientAsync(Email, password);
        return (await client.GetFromJsonAsync<JsonObject>(path))!;
    }

    /// <summary>
    /// Evaluated on each use, never cached, so it always asks the provider currently held in
    /// PelriTiaApp.serviceProvider.
    /// </summary>
    static IAuthenticationService Auth => PelriTiaApp.serviceProvider.GetRequiredService<IAuthenticationService>();

    [Fact]
    public async Task A1_choose_company_stores_it()
    {
        // Kept in a variable because the restart below must pass the same flags, or the
        // multi-company screen would not be reachable.
        var multi = Settings("FEATURE_MULTI_COMPANY");
        await using var app = await PhoneApp.StartAsync(multi);
        Assert.Contains("Company_Choose", app.Screen);
        // The published config is Northvale Buses' (company NVB): Southmere Coaches' is not there to switch to.
        Assert.Contains("> snackbar: Could not change company, please try again", app.Do("tap Southmere Coaches"));
        // Southmere Coaches' values are published, under the condition that the user property company is SMC.
        FirebaseRemoteConfig.RemoteValues["[company=SMC]company"] = "SMC";
        // Once the conditional value is published, the switch succeeds and the chooser closes.
        Assert.DoesNotContain("Company_Choose", app.Do("tap Southmere Coaches"));
        // After a restart the app opens on that company's regions rather than the chooser, which
        // shows the choice was stored on the phone.
        app.Restart(multi);
        Assert.Contains("Company_Regions", app.Screen);
    }

    [Fact]
    public async Task A2_choose_region_closest_first_and_the_app_takes_its_colour()
    {
        // The location is placed so that distance order is the reverse of the default list order;
        // the first assertion pins that default.
        await using var app = await PhoneApp.StartAsync(Settings("STYLE_REGION_FEATURED_VIEW"), new PhoneOptions { Location = new(50.72, -1.88) });
        Assert.True(app.Screen.IndexOf("Northvale") < app.Screen.IndexOf("Southmere"));
        var sorted = app.Do("tap Sort by closest");
        Assert.True(sorted.IndexOf("Southmere") < sorted.IndexOf("Northvale"), sorted);
        Assert.Contains("== southmere (//Home)", app.Do("tap Southmere"));
        // Choosing a region also swaps the app-wide ColorPrimary resource, read here straight from
        // Application.Current.
        Assert.Equal(Color.Parse("#1D428A"), Application.Current!.Resources["ColorPrimary"]);
    }

    [Fact]
    public async Task B1_register_refuses_empty_and_mismatched_fields_then_signs_in()
    {
        await using var app = await StartAsync();
        app.Do("go ///Main");
        app.Do("tap Sign in");
        app.Do("tap Register");
        // Submitting the empty form shows every validation message at once, including the terms
        // rule, not only the first failure.
        var empty = app.Do("tap REGISTER");
        Assert.Contains("The Username field is required.", empty);
        Assert.Contains("You must agree to our terms and conditions.", empty);
        app.Do("enter \"First name\" Zoe");
        app.Do("enter \"Last name\" Quinn");
        app.Do($"enter \"Email address\" {Email}");
        app.Do($"enter Password {Password}");
        // A confirmation one character off passes field-level checks but is refused by the compare
        // rule, which arrives as a snackbar.
        app.Do("enter \"Confirm password\" hunter23");
        app.Do("tap switch");
        Assert.Contains("> snackbar: ConfirmPassword does not match Password.", app.Do("tap REGISTER"));
        app.Do($"enter \"Confirm password\" {Password}");
        // A successful registration signs the user in and lands on the region's home page without
        // a separate login.
        Assert.Contains("== northvale (//Home)", app.Do("tap REGISTER"));
        Assert.Contains("Sign out", app.Do("go ///Main"));
        Assert.Equal("Quinn", (string)(await ServerSideAsync(app))["LastName"]);
    }

    [Fact]
    public async Task B2_log_in_once_with_a_wrong_password()
    {
        await using var app = await StartAsync();
        await RegisterAsync(app);
        // The server's refusal text is shown on the login flow; "back" then returns to the
        // password entry with the e-mail still filled in.
        Assert.Contains("The user name or password is incorrect.", LogIn(app, "hunter99"));
        app.Do("back");
        app.Do($"enter Password {Password}");
        Assert.Contains("Sign out", app.Do("tap Next"));
    }

    [Fact]
    public async Task B3_phone_number_and_sms_code()
    {
        await using var app = await StartAsync();
        // The first step returns a user whose Username is the key the server files the SMS under
        // in its outbox.
        var user = await MainThread.InvokeOnMainThreadAsync(() =>
            Auth.LoginPhoneStepOne(new LoginPhoneInputModel { ISOAlpha2 = "GB", Number = "07700 900456", Terms = true }));
        // Single fails the test unless exactly one message was sent to that user.
        var sms = (await app.Server.GetFromJsonAsync<JsonArray>($"/test/outbox?to={user.Username}"))!.Single()!;
        // The first run of six digits in the body is taken as the code.
        var code = Regex.Match((string)sms["Body"]!, @"\d{6}").Value;
        // Always differs from the real code and stays six digits: 123456 gives 123457, and 999999
        // wraps through the modulo to 0, padded to "000000".
        var wrong = ((int.Parse(code) + 1) % 1000000).ToString("000000");
        // The refusal surfaces as an exception from the service, and its message carries the
        // server's text.
        var refused = await Assert.ThrowsAnyAsync<Exception>(() =>
            Auth.LoginPhoneStepTwo(new LoginPhoneAndCodeInputModel { Username = user.Username, VerificationCode = wrong }));
        Assert.Contains("The verification code is not valid.", refused.Message);
        await MainThread.InvokeOnMainThreadAsync(() =>
            Auth.LoginPhoneStepTwo(new LoginPhoneAndCodeInputModel { Username = user.Username, VerificationCode = code }));
        Assert.Contains("Sign out", app.Do("go ///Main"));
    }

    [Fact]
    public async Task B4_external_token()
    {
        await using var app = await StartAsync();
        // Claims serialised to JSON and base64-encoded; the call below turns them into the middle
        // segment of a dotted token.
        var claims = Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(new { preferred_username = "eve@example.org", given_name = "Eve", family_name = "Stone" }));
        // Padding is trimmed and '+' and '/' become '-' and '_', the URL-safe base64 form; the
        // signature segment is literal text.
        await MainThread.InvokeOnMainThreadAsync(() => Auth.LoginMSAL($"e30.{claims.TrimEnd('=').Replace('+', '-').Replace('/', '_')}.sig"));
        app.Do("go ///Main");
        // The family name from the token's claims shows on the details page, so the account was
        // created from the token alone.
        Assert.Contains("Stone", app.Do("tap Your Details"));
    }

    [Fact]
    public async Task B5_B6_forgot_password_then_reset_from_the_emailed_link()
    {
        await using var app = await StartAsync();
        await RegisterAsync(app);
        app.Do("go ///Main");
        app.Do("tap Sign in");
        app.Do("tap Forgot password");
        app.Do($"enter \"Email address\" {Email}");
        Assert.Contains("> toast: Password reset sent", app.Do("tap Submit"));
        // The reset mail is read from the server's test outbox; its Link field is what the phone
        // opens as an incoming link.
        var mail = (await app.Server.GetFromJsonAsync<JsonArray>($"/test/outbox?to={Email}"))!.Single()!;

        app.Do($"link {mail["Link"]}");
        app.Do("enter Password newpass1");
        // The mismatch message appears as soon as the second field changes, before any submit.
        Assert.Contains("Your new passwords need to match", app.Do("enter \"Confirm password\" newpass2"));
        // With the passwords still different, RESET keeps the user on the reset page instead of
        // returning to login.
        Assert.DoesNotContain("Authentication_Login", app.Do("tap RESET"));
        Assert.DoesNotContain("need to match", app.Do("enter \"Confirm password\" newpass1"));
        Assert.Contains("Authentication_Login", app.Do("tap RESET"));
        app.LogIn(Email, "newpass1");
        Assert.Contains("Sign out", app.Do("go ///Main"));
    }

    [Fact]
    public async Task A_forgot_password_request_that_fails_is_not_reported_as_sent()
    {
        await using var app = await StartAsync();
        app.Do("go ///Main");
        app.Do("tap Sign in");
        app.Do("tap Forgot password");
        app.Do($"enter \"Email address\" {Email}");
        // Stopping the server makes the request fail at connection level, before any HTTP status.
        await app.StopServerAsync();
        Assert.Contains("Connection refused", app.Do("tap Submit"));
        var after = app.Do("tap Close");
        // The close of the error dialog must not be followed by the success toast, and the page
        // stays where it was.
        Assert.DoesNotContain("toast: Password reset sent", after);
        Assert.Contains("(//Main/Authentication_Login/Authentication_ForgotPassword) ==", after);
    }

    [Fact]
    public async Task B7_an_expired_token_is_refreshed_and_sign_out()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        (await app.Server.PostAsync("/test/tokens/expire", null)).EnsureSuccessStatusCode();
        // The server marks the current token expired; opening a page that needs the account must
        // refresh silently, with no error popup.
        var preferences = app.Do("tap Marketing Preferences");
        Assert.Contains("Email News", preferences);
        Assert.DoesNotContain("-- popup --", preferences);
        app.Do("back");
        app.Do("tap Sign out");
        // Confirming sign-out returns to Home, and the account page then offers Sign in again.
        Assert.Contains("(//Home)", app.Do("tap Yes"));
        Assert.Contains("Sign in", app.Do("go ///Main"));
    }

    [Fact]
    public async Task B7_a_failed_refresh_signs_out_and_asks_to_log_in()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        (await app.Server.PostAsync("/test/clock?minutes=100000", null)).EnsureSuccessStatusCode();
        (await app.Server.PostAsync("/test/tokens/expire", null)).EnsureSuccessStatusCode();
        // Instead of an error, the app drops the session and pushes the login page on top of the
        // page that asked for it.
        Assert.Contains("Account_MarketingPreferences/Authentication_Login", app.Do("tap Marketing Preferences"));
        Assert.False(await Auth.IsLoggedInAsync());
    }

    [Fact]
    public async Task B8_edit_your_details_once_with_an_empty_first_name_and_the_readonly_variant()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("tap Your Details");
        // Entering nothing after the quoted label clears the field, to hit the required-field
        // rule.
        app.Do("enter \"First name\" ");
        Assert.Contains("> snackbar: The Firstname field is required.", app.Do("tap Update"));
        app.Do("enter \"First name\" Zoey");
        app.Do("enter Mobile 07700900123");
        Assert.Contains("> toast: Your details have been saved.", app.Do("tap Update"));
        var me = await ServerSideAsync(app);
        // The mobile typed as 07700900123 comes back from the server as +447700900123, the
        // international form.
        Assert.Equal(("Zoey", "+447700900123"), ((string)me["FirstName"], (string)me["MobileNumber"]));

        // Same session, restarted with the read-only flag; the details page is replaced by its
        // read-only variant showing the saved number.
        app.Restart(Settings("FEATURE_ACCOUNT_READONLY"));
        app.Do("go ///Main");
        var readOnly = app.Do("tap Your Details");
        Assert.Contains("Account_YourDetailsReadonly", readOnly);
        Assert.Contains("+447700900123", readOnly);
    }

    [Fact]
    public async Task B9_profile_photo_resized_and_sent()
    {
        // A 1600×1200 PNG written to a temp file that the phone's photo picker returns.
        var photo = Path.Combine(Path.GetTempPath(), "pelritia-tests-photo.png");
        using (var bitmap = new SKBitmap(1600, 1200))
            File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        await using var app = await StartAsync(new PhoneOptions { PhotoFile = photo });
        await SignInAsync(app);
        app.Do("tap Your Details");
        app.Do("tap Change photo");
        app.Do("tap Choose photo");
        Assert.Contains("> toast: Your details have been saved.", app.Do("tap Upload"));
        var image = (string)(await ServerSideAsync(app))["Image"]!;
        Assert.Contains($"image: {image}", app.Screen);
        using var sent = SKBitmap.Decode(await app.Server.GetByteArrayAsync(image));
        // The stored image keeps the 4:3 shape with its longer side at 1000: 1600×1200 scaled by
        // 0.625 gives 1000×750.
        Assert.Equal((1000, 750), (sent.Width, sent.Height));
    }

    [Fact]
    public async Task B10_complete_the_profile_when_checkout_asks_for_it()
    {
        // Photos are switched off, so a profile without names counts as incomplete but one without
        // a photo does not.
        await using var app = await PhoneApp.StartAsync(Settings("FEATURE_TICKETS", "OPTION_DISABLE_PROFILE_IMAGE"));
        app.Do("tap Northvale");
        // The account is registered with null names, so checkout finds the profile incomplete.
        await RegisterAsync(app, null, null);
        LogIn(app, Password);
        app.Do("go ///BuyTickets");
        app.Do("tap View Fares");
        app.Do("tap Buy");
        Assert.Contains("Complete your profile", app.Do("tap Proceed to Checkout"));
        // Closing the profile prompt without filling it in keeps checkout blocked.
        Assert.Contains("Your profile is not complete.", app.Do("tap Done"));
        app.Do("back");
        app.Do("tap Proceed to Checkout");
        app.Do("enter \"First name\" Zoe");
        app.Do("enter \"Last name\" Quinn");
        Assert.Contains("> toast: Your details have been saved.", app.Do("tap Save"));
        // After the names are saved, Done goes on to checkout.
        Assert.Contains("/Checkout)", app.Do("tap Done"));
    }

    [Fact]
    public async Task B11_request_account_deletion()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("tap Deleting your account");
        Assert.Contains("> snackbar: Your account deletion request was successfully submitted", app.Do("tap Are you sure"));
        // The deletion request goes out as a message to support; Single requires exactly one.
        var request = Assert.Single((await app.Server.GetFromJsonAsync<JsonArray>("/test/outbox?to=support"))!)!;
        Assert.Equal($"Deleting your account from {Email}", (string)request["Subject"]!);
    }

    [Fact]
    public async Task B12_marketing_preferences_read_and_saved()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("tap Marketing Preferences");
        app.Do("tap 16 years");
        app.Do("tap Email News");
        app.Do("tap Email Promotions");
        // Without the age confirmation there are no e-mails.
        Assert.Equal(3, Regex.Matches(app.Do("tap 16 years"), @"\[ \]").Count);
        app.Do("tap 16 years");
        app.Do("tap Email News");
        Assert.Contains("> snackbar: Saved", app.Do("tap Confirm your preferences"));
        var saved = await ServerSideAsync(app, "/api/account/marketing-preferences");
        // Only News was ticked again after the age box, so Promotions is saved as false.
        Assert.Equal((true, true, false), ((bool)saved["Over16"]!, (bool)saved["News"]!, (bool)saved["Promotions"]!));
        // Reopening the page reloads the saved values from the server with News ticked.
        Assert.Contains("[x]\nEmail News", app.Do("tap Marketing Preferences"));
    }
}

/// <summary>The form rules the account jobs rest on.</summary>
public class AccountFormRulesTests
{
    /// <summary>
    /// Empty when valid; otherwise every error message joined by a space, so a case with two
    /// failures would not match a single expected message.
    /// </summary>
    static string Errors(FormValidation form) =>
        form.Validate() ? "" : string.Join(" ", form.GetErrors(string.Empty).Cast<System.ComponentModel.DataAnnotations.ValidationResult>().Select(e => e.ErrorMessage));

    /// <summary>
    /// A registration valid in every field, so each case below breaks exactly one thing.
    /// </summary>
    static RegisterFormViewModel Registration(string password = "hunter22") => new()
    {
        Firstname = "Zoe", Lastname = "Quinn", Username = "zoe@example.org", Password = password, ConfirmPassword = password, Terms = true
    };

    /// <summary>
    /// The cases sit on both edges of the range: 5 and 101 fail, 6 and 100 pass.
    /// </summary>
    [Theory]
    [InlineData(5, false)]
    [InlineData(6, true)]
    [InlineData(100, true)]
    [InlineData(101, false)]
    public void Registration_password_is_6_to_100_characters(int length, bool valid) =>
        Assert.Equal(valid, Registration(new string('p', length)).Validate());

    [Theory]
    [InlineData("Username", "zoe-at-example.org", "The Username field is not a valid e-mail address.")]
    [InlineData("Firstname", "Z", "The field Firstname must be a string or array type with a minimum length of '2'.")]
    [InlineData("ConfirmPassword", "hunter23", "ConfirmPassword does not match Password.")]
    [InlineData("Terms", false, "You must agree to our terms and conditions.")]
    public void Registration_refuses_a_bad_field(string field, object value, string message)
    {
        var form = Registration();
        // Sets the one named property by reflection, so the expected text is the only error.
        typeof(RegisterFormViewModel).GetProperty(field)!.SetValue(form, value);
        Assert.Equal(message, Errors(form));
    }

    /// <summary>
    /// Telephone numbers are optional but must be in international form when given: an empty value
    /// passes, while a national number with a space fails.
    /// </summary>
    [Theory]
    [InlineData("TelephoneNumber", "+447700900123", true)]
    [InlineData("TelephoneNumber", "", true)]
    [InlineData("TelephoneNumber", "07700 900123", false)]
    [InlineData("MobileNumber", "44+7700", false)]
    [InlineData("EmailAddress", "zoe@", false)]
    [InlineData("Lastname", "", false)]
    public void Your_details_check_names_email_and_telephone_numbers(string field, string value, bool valid)
    {
        var form = new ProfileFormViewModel { Firstname = "Zoe", Lastname = "Quinn", EmailAddress = "zoe@example.org" };
        typeof(ProfileFormViewModel).GetProperty(field)!.SetValue(form, value);
        Assert.Equal(valid, form.Validate());
    }

    /// <summary>
    /// The photo counts only when photoRequired is true; an empty first name fails either way.
    /// </summary>
    [Theory]
    [InlineData("https://img/zoe.png", "Zoe", true, true)]
    [InlineData(null, "Zoe", true, false)]
    [InlineData(null, "Zoe", false, true)]
    [InlineData("https://img/zoe.png", "", true, false)]
    public void The_profile_is_complete_with_names_email_and_a_photo_unless_photos_are_off(string image, string firstName, bool photoRequired, bool complete) =>
        Assert.Equal(complete, new UserModel { Image = image, FirstName = firstName, LastName = "Quinn", Email = "zoe@example.org" }.HasBasicInfo(photoRequired));

    [Theory]
    [InlineData("north VALE", true)]
    [InlineData("airport", true)]
    [InlineData("TOWN", true)]
    [InlineData("southmere", false)]
    public void Region_search_ignores_case_and_spaces_and_looks_at_the_description_and_destinations(string term, bool found)
    {
        // The search term is matched against the display name, the description ("Town") and the
        // destination names ("Airport"). Case and spaces are ignored, so "north VALE" finds
        // Northvale.
        var region = new RegionItemViewModel(new RegionModel { Image = "", ImageFeatured = "", ImageMasthead = "", DisplayName = "Northvale", Description = "Town", Destinations = [new MibeNo.DestinationModel { Name = "Airport" }] });
        Assert.Equal(found, RegionViewModel.Search(region, term));
    }
}
