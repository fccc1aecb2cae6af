// Stands in for Xamarin.Firebase.Config (Firebase Remote Config).
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// A value reads from the fetched values once activated, else from the defaults, else empty.
    /// A fetch takes <see cref="RemoteValues"/>, unless the last fetch is younger than the minimum fetch interval.
    /// </summary>
    public sealed class FirebaseRemoteConfig
    {
        readonly object gate = new();
        Dictionary<string, string> defaults = new(), active = new();
        Dictionary<string, string>? fetched;
        FirebaseRemoteConfigSettings settings = new FirebaseRemoteConfigSettings.Builder().Build();

        /// <summary>
        /// For the phone or a test: the values published on the Firebase console, that a fetch takes. A key
        /// "[property=value]key" is a value published under a condition: it wins while the analytics user property has that value.
        /// </summary>
        public static ConcurrentDictionary<string, string> RemoteValues { get; } = new();

        public static FirebaseRemoteConfig Instance => FirebaseApp.Instance.Get(() => new FirebaseRemoteConfig());

        public FirebaseRemoteConfigInfo Info { get; } = new();

        public Task SetConfigSettingsAsync(FirebaseRemoteConfigSettings settings)
        {
            lock (gate)
                this.settings = settings;
            return Task.CompletedTask;
        }

        /// <summary>Replaces all the defaults.</summary>
        public Task SetDefaultsAsync(IDictionary<string, Java.Lang.Object> defaults)
        {
            var values = defaults.ToDictionary(pair => pair.Key, pair => pair.Value?.ToString() ?? "");
            lock (gate)
                this.defaults = values;
            return Task.CompletedTask;
        }

        public Task FetchAsync()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            lock (gate)
            {
                if (fetched == null || now - Info.FetchTimeMillis >= settings.MinimumFetchIntervalInSeconds * 1000)
                {
                    var userProperties = Firebase.Analytics.FirebaseAnalytics.GetInstance(null).UserProperties;
                    fetched = RemoteValues.Where(p => !p.Key.StartsWith('[')).ToDictionary();
                    foreach (var (key, value) in RemoteValues)
                        if (Regex.Match(key, @"^\[(.+?)=(.*?)\](.+)$") is { Success: true } condition && userProperties.GetValueOrDefault(condition.Groups[1].Value) == condition.Groups[2].Value)
                            fetched[condition.Groups[3].Value] = value;
                    Info.FetchTimeMillis = now;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>Makes the last fetched values the active ones; the task's result says whether they were new.</summary>
        public Android.Gms.Tasks.Task Activate()
        {
            bool activated;
            lock (gate)
            {
                activated = fetched != null && fetched != active;
                if (activated)
                    active = fetched!;
            }
            return Android.Gms.Tasks.Task.FromResult(activated);
        }

        public FirebaseRemoteConfigValue GetValue(string key)
        {
            lock (gate)
                return new(active.GetValueOrDefault(key) ?? defaults.GetValueOrDefault(key));
        }
    }

    public sealed class FirebaseRemoteConfigInfo
    {
        /// <summary>Epoch milliseconds of the last fetch that reached the values; -1 before any.</summary>
        public long FetchTimeMillis { get; internal set; } = -1;
    }

    public sealed class FirebaseRemoteConfigValue
    {
        readonly string? value;

        internal FirebaseRemoteConfigValue(string? value) => this.value = value;

        /// <summary>Empty for a key that has no value.</summary>
        public string AsString() => value ?? "";

        /// <summary>1/true/t/yes/y/on or 0/false/f/no/n/off/empty, in any case; anything else throws.</summary>
        public bool AsBoolean() => (value ?? "").ToLowerInvariant() switch
        {
            "1" or "true" or "t" or "yes" or "y" or "on" => true,
            "" or "0" or "false" or "f" or "no" or "n" or "off" => false,
            _ => throw new ArgumentException($"[Value: {value}] cannot be converted to a boolean."),
        };

        /// <summary>0 for a key that has no value; a value that is no number throws.</summary>
        public double AsDouble() => value is null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
    }

    public sealed class FirebaseRemoteConfigSettings
    {
        FirebaseRemoteConfigSettings(long minimumFetchIntervalInSeconds) => MinimumFetchIntervalInSeconds = minimumFetchIntervalInSeconds;

        public long MinimumFetchIntervalInSeconds { get; }

        public sealed class Builder
        {
            long minimumFetchInterval = 12 * 60 * 60;

            /// <summary>A fetch takes the values at once, so it never times out.</summary>
            public Builder SetFetchTimeoutInSeconds(long duration) => this;

            public Builder SetMinimumFetchIntervalInSeconds(long duration)
            {
                minimumFetchInterval = duration;
                return this;
            }

            public FirebaseRemoteConfigSettings Build() => new(minimumFetchInterval);
        }
    }
}
