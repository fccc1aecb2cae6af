/*
 * Exposes a fixed set of named on/off flags for data binding, each read live through one abstract
 * HasSetting lookup that derived classes supply. No flag value is cached here, so a getter always
 * reflects whatever HasSetting currently answers. Bound views only re-read the flags after
 * RefreshSettings raises PropertyChanged for them, so the order is: update the source behind
 * HasSetting, then call RefreshSettings. StoreMetaInfo is a separate static step that records the
 * fetch time in stored preferences.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Helpers;

namespace PelriTia.Services;

/// <summary>
/// Deriving from ObservableObject supplies the OnPropertyChanged plumbing that RefreshSettings
/// relies on to notify bound views.
/// </summary>
public abstract class ConfigShared : ObservableObject
{
    /// <summary>
    /// Single point of truth for every flag property below; a derived class changes all 32 flags at
    /// once by changing what this returns.
    /// </summary>
    public abstract bool HasSetting(ConfigSettings key);

    /// <summary>
    /// Computed on each read with no backing field, so the value can change silently; views see the
    /// change only after RefreshSettings.
    /// </summary>
    public bool FEATURE_MULTI_COMPANY => HasSetting(ConfigSettings.FEATURE_MULTI_COMPANY);
    public bool FEATURE_TICKETS => HasSetting(ConfigSettings.FEATURE_TICKETS);
    public bool FEATURE_GROUP_TICKETS => HasSetting(ConfigSettings.FEATURE_GROUP_TICKETS);
    public bool FEATURE_MY_TICKETS => HasSetting(ConfigSettings.FEATURE_MY_TICKETS);
    public bool FEATURE_GIFTING => HasSetting(ConfigSettings.FEATURE_GIFTING);
    public bool OPTION_HAS_ONLY_FREE_TICKETS => HasSetting(ConfigSettings.OPTION_HAS_ONLY_FREE_TICKETS);
    public bool OPTION_HAS_BUSPASS => HasSetting(ConfigSettings.OPTION_HAS_BUSPASS);
    public bool FEATURE_BOOKINGS => HasSetting(ConfigSettings.FEATURE_BOOKINGS);
    public bool FEATURE_WALLET => HasSetting(ConfigSettings.FEATURE_WALLET);
    public bool DISABLE_HOME_MY_BOOKINGS => HasSetting(ConfigSettings.DISABLE_HOME_MY_BOOKINGS);
    public bool DISABLE_BOOKINGS_CANCEL => HasSetting(ConfigSettings.DISABLE_BOOKINGS_CANCEL);
    public bool FEATURE_ACCOUNT_READONLY => HasSetting(ConfigSettings.FEATURE_ACCOUNT_READONLY);
    public bool OPTION_DISABLE_PROFILE_IMAGE => HasSetting(ConfigSettings.OPTION_DISABLE_PROFILE_IMAGE);
    public bool FEATURE_NEWS => HasSetting(ConfigSettings.FEATURE_NEWS);
    public bool FEATURE_SERVICE_UPDATES => HasSetting(ConfigSettings.FEATURE_SERVICE_UPDATES);
    public bool DISABLE_HOME_NEWS => HasSetting(ConfigSettings.DISABLE_HOME_NEWS);
    public bool FEATURE_JOURNEY_PLANNER => HasSetting(ConfigSettings.FEATURE_JOURNEY_PLANNER);
    public bool DISABLE_HOME_JOURNEY_PLANNER => HasSetting(ConfigSettings.DISABLE_HOME_JOURNEY_PLANNER);
    public bool STYLE_REGION_BACKGROUND => HasSetting(ConfigSettings.STYLE_REGION_BACKGROUND);
    public bool STYLE_REGION_BACKGROUND_FULLSCREEN => HasSetting(ConfigSettings.STYLE_REGION_BACKGROUND_FULLSCREEN);
    public bool STYLE_REGION_LOGO => HasSetting(ConfigSettings.STYLE_REGION_LOGO);
    public bool STYLE_HOME_REGION_NAME => HasSetting(ConfigSettings.STYLE_HOME_REGION_NAME);
    public bool STYLE_REGION_FEATURED_VIEW => HasSetting(ConfigSettings.STYLE_REGION_FEATURED_VIEW);
    public bool DISABLE_STYLE_HOME_BACKGROUND => HasSetting(ConfigSettings.DISABLE_STYLE_HOME_BACKGROUND);
    public bool DISABLE_STYLE_HOME_LOGO => HasSetting(ConfigSettings.DISABLE_STYLE_HOME_LOGO);
    public bool STYLE_HOME_ADD_IMAGE_SPACER => HasSetting(ConfigSettings.STYLE_HOME_ADD_IMAGE_SPACER);
    public bool FEATURE_HOME_MAP => HasSetting(ConfigSettings.FEATURE_HOME_MAP);
    public bool FEATURE_BOOKINGS_REDEEM => HasSetting(ConfigSettings.FEATURE_BOOKINGS_REDEEM);
    public bool STYLE_FLYOUT_REGION_IMAGE => HasSetting(ConfigSettings.STYLE_FLYOUT_REGION_IMAGE);
    public bool FEATURE_FARE_CALCULATOR => HasSetting(ConfigSettings.FEATURE_FARE_CALCULATOR);
    public bool DISABLE_HOME_MY_TICKETS => HasSetting(ConfigSettings.DISABLE_HOME_MY_TICKETS);
    public bool DISABLE_BOOKING_RATE_TRIP => HasSetting(ConfigSettings.DISABLE_BOOKING_RATE_TRIP);

    /// <summary>
    /// Raises PropertyChanged for each of the 32 flag properties declared above, in an order that
    /// differs slightly but has no effect; a new flag property must also be added here or bound
    /// views will keep its old value.
    /// </summary>
    public void RefreshSettings()
    {
        OnPropertyChanged(nameof(FEATURE_MULTI_COMPANY));
        OnPropertyChanged(nameof(FEATURE_TICKETS));
        OnPropertyChanged(nameof(FEATURE_MY_TICKETS));
        OnPropertyChanged(nameof(FEATURE_GROUP_TICKETS));
        OnPropertyChanged(nameof(FEATURE_GIFTING));
        OnPropertyChanged(nameof(OPTION_HAS_ONLY_FREE_TICKETS));
        OnPropertyChanged(nameof(OPTION_HAS_BUSPASS));
        OnPropertyChanged(nameof(FEATURE_BOOKINGS));
        OnPropertyChanged(nameof(FEATURE_WALLET));
        OnPropertyChanged(nameof(DISABLE_HOME_MY_BOOKINGS));
        OnPropertyChanged(nameof(DISABLE_BOOKINGS_CANCEL));
        OnPropertyChanged(nameof(FEATURE_ACCOUNT_READONLY));
        OnPropertyChanged(nameof(OPTION_DISABLE_PROFILE_IMAGE));
        OnPropertyChanged(nameof(FEATURE_NEWS));
        OnPropertyChanged(nameof(FEATURE_SERVICE_UPDATES));
        OnPropertyChanged(nameof(DISABLE_HOME_NEWS));
        OnPropertyChanged(nameof(FEATURE_JOURNEY_PLANNER));
        OnPropertyChanged(nameof(DISABLE_HOME_JOURNEY_PLANNER));
        OnPropertyChanged(nameof(STYLE_REGION_BACKGROUND));
        OnPropertyChanged(nameof(STYLE_REGION_BACKGROUND_FULLSCREEN));
        OnPropertyChanged(nameof(STYLE_REGION_LOGO));
        OnPropertyChanged(nameof(STYLE_HOME_REGION_NAME));
        OnPropertyChanged(nameof(STYLE_REGION_FEATURED_VIEW));
        OnPropertyChanged(nameof(DISABLE_STYLE_HOME_BACKGROUND));
        OnPropertyChanged(nameof(DISABLE_STYLE_HOME_LOGO));
        OnPropertyChanged(nameof(STYLE_HOME_ADD_IMAGE_SPACER));
        OnPropertyChanged(nameof(FEATURE_HOME_MAP));
        OnPropertyChanged(nameof(FEATURE_BOOKINGS_REDEEM));
        OnPropertyChanged(nameof(STYLE_FLYOUT_REGION_IMAGE));
        OnPropertyChanged(nameof(FEATURE_FARE_CALCULATOR));
        OnPropertyChanged(nameof(DISABLE_HOME_MY_TICKETS));
        OnPropertyChanged(nameof(DISABLE_BOOKING_RATE_TRIP));
    }

    /// <summary>
    /// Overwrites the single stored date under KEY_CONFIG_LAST_UPDATED with fetchDate; it does not
    /// touch instance state, so it can run before or after RefreshSettings.
    /// </summary>
    internal static void StoreMetaInfo(DateTime fetchDate)
    {
        StorageHelper.SetDateTimePreference(StorageHelper.KEY_CONFIG_LAST_UPDATED, fetchDate);
    }
}
