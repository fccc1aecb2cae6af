/*
 * Contract for a remote configuration service: string key constants, typed getters, a fetch step,
 * a settings refresh and the same flag properties as ConfigShared, so a ConfigShared subclass
 * already fulfils the flag members and RefreshSettings. Every key constant uses nameof, so its
 * value equals its own identifier, for example url_portal holds "url_portal"; renaming a constant
 * therefore changes the key that is looked up.
 */
namespace PelriTia.Services;

public interface IFirebaseConfigService
{
    // Foundation
    const string environment = nameof(environment);

    // General
    const string preferredCountry = nameof(preferredCountry);

    // URLs
    const string url_nsapi = nameof(url_nsapi);
    const string url_portal = nameof(url_portal);

    // App settings
    const string identifier = nameof(identifier);
    const string url_terms = nameof(url_terms);
    const string companies = nameof(companies);
    const string company = nameof(company);
    const string contacts = nameof(contacts);
    const string register_completionFlow = nameof(register_completionFlow);

    // Boolean settings
    const string settings = nameof(settings);

    // Journey planner
    const string journeyPlanner_operators = nameof(journeyPlanner_operators);

    // Maps
    const string google_API_key = nameof(google_API_key);
    const string map_theme = nameof(map_theme);

    /// <summary>
    /// The class constraint limits T to reference types, so value types go through GetBool or
    /// GetNumber instead.
    /// </summary>
    T Get<T>(string key) where T : class;
    string GetString(string key);
    bool GetBool(string key);
    double GetNumber(string key);

    Task FetchConfigAsync();
    void RefreshSettings();
    /// <summary>
    /// Matches ConfigShared.HasSetting, the lookup behind every flag property below.
    /// </summary>
    bool HasSetting(ConfigSettings key);

    /// <summary>
    /// This list mirrors the flags in ConfigShared; a new flag needs adding there, here and in
    /// RefreshSettings.
    /// </summary>
    bool FEATURE_MULTI_COMPANY { get; }
    bool FEATURE_TICKETS { get; }
    bool FEATURE_MY_TICKETS { get; }
    bool FEATURE_GROUP_TICKETS { get; }
    bool FEATURE_GIFTING { get; }
    bool OPTION_HAS_ONLY_FREE_TICKETS { get; }
    bool OPTION_HAS_BUSPASS { get; }
    bool FEATURE_BOOKINGS { get; }
    bool FEATURE_WALLET { get; }
    bool DISABLE_HOME_MY_BOOKINGS { get; }
    bool DISABLE_BOOKINGS_CANCEL { get; }
    bool FEATURE_ACCOUNT_READONLY { get; }
    bool OPTION_DISABLE_PROFILE_IMAGE { get; }
    bool FEATURE_NEWS { get; }
    bool FEATURE_SERVICE_UPDATES { get; }
    bool DISABLE_HOME_NEWS { get; }
    bool FEATURE_JOURNEY_PLANNER { get; }
    bool DISABLE_HOME_JOURNEY_PLANNER { get; }
    bool STYLE_REGION_BACKGROUND { get; }
    bool STYLE_REGION_BACKGROUND_FULLSCREEN { get; }
    bool STYLE_REGION_LOGO { get; }
    bool STYLE_HOME_REGION_NAME { get; }
    bool STYLE_REGION_FEATURED_VIEW { get; }
    bool DISABLE_STYLE_HOME_BACKGROUND { get; }
    bool DISABLE_STYLE_HOME_LOGO { get; }

    /// <summary>
    /// Code that reads this flag through the interface gets a compiler warning, though ConfigShared
    /// still declares it and raises its change notification.
    /// </summary>
    [Obsolete("No longer in use")]
    bool STYLE_HOME_ADD_IMAGE_SPACER { get; }
    bool FEATURE_HOME_MAP { get; }
    bool FEATURE_BOOKINGS_REDEEM { get; }
    bool STYLE_FLYOUT_REGION_IMAGE { get; }
    bool FEATURE_FARE_CALCULATOR { get; }
    bool DISABLE_HOME_MY_TICKETS { get; }
    bool DISABLE_BOOKING_RATE_TRIP { get; }
}
