/*
 * Wraps Firebase Remote Config. Initialize seeds defaults from configuration sections and sends
 * ConfigUpdated so readers can use those defaults at once. It then fetches and activates remote
 * values and sends ConfigUpdated again. FetchConfigAsync forces a fetch by setting the minimum
 * fetch interval to zero. The getters read activated values by key.
 */
namespace PelriTia.Platforms.Android;

using global::Android.Gms.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using Firebase.RemoteConfig;
using Microsoft.Extensions.Configuration;
using PelriTia.Services;
using System.Text.Json;

public class FirebaseConfigService : ConfigShared, IFirebaseConfigService
{
    public async static Task Initialize(IEnumerable<IConfigurationSection> sections)
    {
        // A section with a null value gets 0 as its default, so every key still has an entry.
        Dictionary<string, Java.Lang.Object> settings = sections.ToDictionary(section => section.Key, section => (Java.Lang.Object?)section.Value ?? (Java.Lang.Object)0);
        FirebaseRemoteConfigSettings configSettings = new FirebaseRemoteConfigSettings.Builder().SetFetchTimeoutInSeconds(30).Build();

        FirebaseRemoteConfig instance = FirebaseRemoteConfig.Instance;
        await instance.SetConfigSettingsAsync(configSettings);
        await instance.SetDefaultsAsync(settings);

        WeakReferenceMessenger.Default.Send(new ConfigUpdated(true));

        await Fetch(instance);
    }

    private async static Task Fetch(FirebaseRemoteConfig remoteConfig)
    {
        // If the fetch or the activation fails, StoreMetaInfo is not called and no ConfigUpdated
        // is sent.
        try
        {
            await remoteConfig.FetchAsync();
            await remoteConfig.Activate();
            // FetchTimeMillis counts milliseconds since the Unix epoch, so adding it to UnixEpoch
            // gives a UTC DateTime.
            StoreMetaInfo(DateTime.UnixEpoch.AddMilliseconds(remoteConfig.Info.FetchTimeMillis));
            WeakReferenceMessenger.Default.Send(new ConfigUpdated(true));
        }
        catch (Exception)
        {
            // Intentionally suppressing exceptions.
        }
    }

    public async Task FetchConfigAsync()
    {
        FirebaseRemoteConfig remoteConfig = FirebaseRemoteConfig.Instance;
        FirebaseRemoteConfigSettings configSettings = new FirebaseRemoteConfigSettings.Builder()
            .SetFetchTimeoutInSeconds(30)
            .SetMinimumFetchIntervalInSeconds(0)
            .Build();

        await remoteConfig.SetConfigSettingsAsync(configSettings);

        await Fetch(remoteConfig);
    }

    public T? Get<T>(string key) where T : class
    {
        var json = FirebaseRemoteConfig.Instance.GetValue(key).AsString();
        // An empty or missing value returns null instead of passing an empty string to the
        // deserialiser, which would throw.
        if (!string.IsNullOrEmpty(json)) {
            return JsonSerializer.Deserialize<T>(json);
        }
        return null;
    }

    public bool GetBool(string key)
    {
        return FirebaseRemoteConfig.Instance.GetValue(key).AsBoolean();
    }

    public double GetNumber(string key)
    {
        return FirebaseRemoteConfig.Instance.GetValue(key).AsDouble();
    }

    public string GetString(string key)
    {
        return FirebaseRemoteConfig.Instance.GetValue(key).AsString();
    }

    public override bool HasSetting(ConfigSettings key)
    {
        var settingsList = Get<List<string>>(IFirebaseConfigService.settings);
        // Matches the enum member's name against the JSON string list. A missing or empty value
        // gives a null list and therefore false.
        return settingsList?.Contains(key.ToString()) ?? false;
    }
}
