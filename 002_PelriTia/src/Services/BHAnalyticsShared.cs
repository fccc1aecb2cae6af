using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using PelriTia.Helpers;
using System.Globalization;

namespace PelriTia.Services;

/// <summary>
/// Adds dralenix analytics information to server requests
/// </summary>
public class BHAnalyticsShared : IBHAnalyticsShared
{
    /// <summary>
    /// The platform being run on.
    /// </summary>
    public const string DevicePlatform = nameof(DevicePlatform);

    /// <summary>
    /// The device version.
    /// </summary>
    public const string DeviceVersion = nameof(DeviceVersion);

    /// <summary>
    /// The device manufacturer.
    /// </summary>
    public const string DeviceManufacturer = nameof(DeviceManufacturer);

    /// <summary>
    /// The model of the device
    /// </summary>
    public const string DeviceModel = nameof(DeviceModel);

    /// <summary>
    /// The name of the app.
    /// </summary>
    public const string AppName = nameof(AppName);

    /// <summary>
    /// The package name of the app.
    /// </summary>
    public const string AppPackageName = nameof(AppPackageName);

    /// <summary>
    /// The version of the app.
    /// </summary>
    public const string AppVersion = nameof(AppVersion);

    /// <summary>
    /// The build number of the app.
    /// </summary>
    public const string AppBuild = nameof(AppBuild);

    /// <summary>
    /// The user location, Latitude,Longitude.
    /// </summary>
    public const string Location = nameof(Location);

    /// <summary>
    /// The culture info.
    /// </summary>
    public const string Culture = nameof(Culture);

    /// <summary>
    /// The install id.
    /// </summary>
    public const string InstallId = nameof(InstallId);

    /// <summary>
    /// Prefixes keys when adding to request headers.
    /// </summary>
    public const string DralenixHeaderPrefix = "BHA-";

    /// <inheritdoc cref="BHAnalyticsShared"/>
    public BHAnalyticsShared()
    {
        // Values are read once at construction; Location is not included here and is added per
        // request.
        Items = new Dictionary<string, string>()
        {
            { DevicePlatform, DeviceInfo.Platform.ToString() },
            { DeviceVersion, DeviceInfo.VersionString },
            { DeviceManufacturer, DeviceInfo.Manufacturer },
            { DeviceModel, DeviceInfo.Model},
            { AppName, AppInfo.Name},
            { AppPackageName, AppInfo.PackageName},
            { AppVersion, AppInfo.VersionString},
            { AppBuild, AppInfo.BuildString},
            { Culture, CultureInfo.InstalledUICulture.Name},
            { InstallId, InstallID }
        };
    }

    /// <summary>
    /// A key-value store of platform specific values.
    /// </summary>
    public Dictionary<string, string> Items { get; set; }

    /// <summary>
    /// Device install ID.
    /// </summary>
    private string InstallID
    {
        get
        {
            // Generated on first access and kept in preferences, so it stays the same until
            // preferences are cleared.
            var installId = StorageHelper.GetPreference<string>(nameof(InstallID));
            if (string.IsNullOrWhiteSpace(installId))
            {
                installId = Guid.NewGuid().ToString();
                StorageHelper.SetPreference<string>(nameof(InstallID), installId);
            }
            return installId;
        }
    }
}
