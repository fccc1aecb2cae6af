// Stands in for the phone's MAUI Essentials, which plain net10.0 leaves empty: storage kept in the phone's data folder, the device's facts, the apps a link opens, permissions, picked files and named font sizes.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Phone;

static class Essentials
{
	/// <summary>
	/// MAUI's setters for these are internal: a platform calls them, and so does the phone.
	/// Whatever another app would show (browser, mail, dialer, settings) is reported to <paramref name="opened"/>.
	/// </summary>
	public static void Install(string dataFolder, PhoneOptions options, UiThread ui, Action<string> opened)
	{
		var apps = new PhoneApps(opened);
		DispatcherProvider.SetCurrent(ui);
		typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
			.Invoke(null, [(Func<bool>)(() => ui.IsOnThread), (Action<Action>)ui.Post]);
		Set(typeof(Preferences), "SetDefault", new PhonePreferences(Path.Combine(dataFolder, "preferences.json")));
		Set(typeof(SecureStorage), "SetDefault", new PhoneSecureStorage(Path.Combine(dataFolder, "secure_storage.json")));
		Set(typeof(FileSystem), "SetCurrent", new PhoneFileSystem(dataFolder));
		Set(typeof(VersionTracking), "SetDefault", null);
		Set(typeof(AppInfo), "SetCurrent", new PhoneAppInfo(opened));
		Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
		Set(typeof(DeviceDisplay), "SetCurrent", new PhoneDisplay());
		Set(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
		Set(typeof(Geolocation), "SetDefault", new PhoneGeolocation(options.Location));
		Set(typeof(Browser), "SetDefault", apps);
		Set(typeof(Launcher), "SetDefault", apps);
		Set(typeof(Email), "SetDefault", apps);
		Set(typeof(PhoneDialer), "SetDefault", apps);
		Set(typeof(HapticFeedback), "SetDefault", new PhoneHaptics());
		Set(typeof(MediaPicker), "SetDefault", new PhoneMediaPicker(options.PhotoFile));
		EssentialsBodies.Install(new StoredValues(Path.Combine(dataFolder, "permissions.json")));
		Microsoft.Maui.Controls.DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new PhoneFontSizes());
	}

	static void Set(Type type, string setter, object? implementation) =>
		type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}

/// <summary>Name/value pairs kept in a JSON file, written at every change, so they outlive the app.</summary>
class StoredValues(string file)
{
	readonly Dictionary<string, string> values = File.Exists(file)
		? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))!
		: new();

	public bool TryGet(string key, out string value)
	{
		lock (values)
			return values.TryGetValue(key, out value!);
	}

	public void Set(string key, string? value)
	{
		lock (values)
		{
			if (value is null)
				values.Remove(key);
			else
				values[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public void Clear(Func<string, bool> which)
	{
		lock (values)
		{
			foreach (var key in values.Keys.Where(which).ToList())
				values.Remove(key);
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}
}

/// <summary>Values are kept as invariant text; a DateTime as its binary form, as MAUI does.</summary>
class PhonePreferences(string file) : IPreferences
{
	readonly StoredValues store = new(file);

	static string Key(string key, string? sharedName) => $"{sharedName}/{key}";

	public bool ContainsKey(string key, string? sharedName = null) => store.TryGet(Key(key, sharedName), out _);

	public void Remove(string key, string? sharedName = null) => store.Set(Key(key, sharedName), null);

	public void Clear(string? sharedName = null) => store.Clear(key => key.StartsWith($"{sharedName}/", StringComparison.Ordinal));

	public void Set<T>(string key, T value, string? sharedName = null) => store.Set(Key(key, sharedName), value switch
	{
		null => null,
		DateTime date => date.ToBinary().ToString(CultureInfo.InvariantCulture),
		DateTimeOffset date => date.ToString("O", CultureInfo.InvariantCulture),
		IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
		_ => value.ToString(),
	});

	/// <summary>The default when the key is missing or holds a value of another type.</summary>
	public T Get<T>(string key, T defaultValue, string? sharedName = null)
	{
		if (!store.TryGet(Key(key, sharedName), out var text))
			return defaultValue;
		try
		{
			object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
				: typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
				: Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
			return (T)value;
		}
		catch (FormatException)
		{
			return defaultValue;
		}
	}
}

class PhoneSecureStorage(string file) : ISecureStorage
{
	readonly StoredValues store = new(file);

	public Task<string?> GetAsync(string key) => Task.FromResult(store.TryGet(key, out var value) ? value : null);

	public Task SetAsync(string key, string value)
	{
		store.Set(key, value);
		return Task.CompletedTask;
	}

	public bool Remove(string key)
	{
		var had = store.TryGet(key, out _);
		store.Set(key, null);
		return had;
	}

	public void RemoveAll() => store.Clear(_ => true);
}

/// <summary>The app package is the app's Resources/Raw, copied beside the phone; the app's own files are in the data folder.</summary>
class PhoneFileSystem(string dataFolder) : IFileSystem
{
	static string PackageFile(string filename) => Path.Combine(AppContext.BaseDirectory, "AppPackage", filename);

	public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;

	public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName;

	public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(PackageFile(filename)));

	public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackageFile(filename)));
}

class PhoneAppInfo(Action<string> opened) : IAppInfo
{
	public string PackageName => "com.pelritia.passenger";
	public string Name => "PelriTia";
	public string VersionString => "1.0.0";
	public Version Version => new(1, 0, 0);
	public string BuildString => "1";
	public AppTheme RequestedTheme => AppTheme.Light;
	public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
	public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

	public void ShowSettingsUI() => opened($"settings: {PackageName}");
}

/// <summary>An Android 13 phone.</summary>
class PhoneDeviceInfo : IDeviceInfo
{
	public string Model => "Phone";
	public string Manufacturer => "PelriTia";
	public string Name => "phone";
	public string VersionString => "13";
	public Version Version => new(13, 0);
	public DevicePlatform Platform => DevicePlatform.Android;
	public DeviceIdiom Idiom => DeviceIdiom.Phone;
	public DeviceType DeviceType => DeviceType.Virtual;
}

class PhoneDisplay : IDeviceDisplay
{
	public bool KeepScreenOn { get; set; }
	public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
	public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

class PhoneConnectivity : IConnectivity
{
	public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
	public NetworkAccess NetworkAccess => NetworkAccess.Internet;
	public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

/// <summary>The position given by option; without one the phone has no fix.</summary>
class PhoneGeolocation(Location? fix) : IGeolocation
{
	public bool IsListeningForeground { get; private set; }
	public bool IsEnabled => fix != null;
	public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
	public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed { add { } remove { } }

	public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(fix);

	public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(fix);

	public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
	{
		IsListeningForeground = true;
		if (fix != null)
			LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(fix));
		return Task.FromResult(true);
	}

	public void StopListeningForeground() => IsListeningForeground = false;
}

/// <summary>The browser, the mail app and the dialer: each says what it would show.</summary>
class PhoneApps(Action<string> opened) : IBrowser, ILauncher, IEmail, IPhoneDialer
{
	public bool IsComposeSupported => true;
	public bool IsSupported => true;

	public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Show($"browser: {uri}");

	public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

	public Task<bool> OpenAsync(Uri uri) => Show($"open: {uri}");

	public Task<bool> OpenAsync(OpenFileRequest request) => Show($"open: {request.File?.FullPath}");

	public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

	public Task ComposeAsync(EmailMessage? message) => Show($"email: to {string.Join(", ", message?.To ?? [])}: {message?.Subject}");

	public void Open(string number) => opened($"phone: {number}");

	Task<bool> Show(string what)
	{
		opened(what);
		return Task.FromResult(true);
	}
}

class PhoneHaptics : IHapticFeedback
{
	public bool IsSupported => true;

	public void Perform(HapticFeedbackType type) { }
}

/// <summary>
/// Plain net10.0 gives a permission's status and a picked file's contents no setter: each throws in
/// its base class, so the phone puts its own body in their place, as Android's build of Essentials has.
/// The phone's user allows each permission the app asks for; Android keeps the grant.
/// </summary>
static class EssentialsBodies
{
	static StoredValues granted = null!;

	static readonly Harmony Patches = new("phone");

	/// <summary>Once a process; a later phone in the same process brings its own grants.</summary>
	public static void Install(StoredValues grants)
	{
		granted = grants;
		if (Patches.GetPatchedMethods().Any())
			return;
		try
		{
			var permission = typeof(Permissions.BasePlatformPermission);
			Patch(permission, nameof(Permissions.BasePermission.CheckStatusAsync), nameof(CheckStatus));
			Patch(permission, nameof(Permissions.BasePermission.RequestAsync), nameof(Request));
			Patch(permission, nameof(Permissions.BasePermission.EnsureDeclared), nameof(Declared));
			Patch(permission, nameof(Permissions.BasePermission.ShouldShowRationale), nameof(NoRationale));
			Patch(typeof(FileBase), "PlatformOpenReadAsync", nameof(OpenRead));
		}
		catch (Exception e)
		{
			// Where the runtime can't be patched, permissions and picked files throw as plain net10.0 has them.
			Console.Error.WriteLine($"phone: Essentials bodies not installed: {e.Message}");
		}
	}

	static void Patch(Type type, string method, string body) =>
		Patches.Patch(AccessTools.Method(type, method), prefix: new HarmonyMethod(typeof(EssentialsBodies), body));

	/// <summary>Android says Denied for a permission it was never asked for.</summary>
	static bool CheckStatus(Permissions.BasePermission __instance, ref Task<PermissionStatus> __result)
	{
		__result = Task.FromResult(granted.TryGet(__instance.GetType().Name, out _) ? PermissionStatus.Granted : PermissionStatus.Denied);
		return false;
	}

	static bool Request(Permissions.BasePermission __instance, ref Task<PermissionStatus> __result)
	{
		granted.Set(__instance.GetType().Name, nameof(PermissionStatus.Granted));
		__result = Task.FromResult(PermissionStatus.Granted);
		return false;
	}

	static bool Declared() => false;

	static bool NoRationale(ref bool __result)
	{
		__result = false;
		return false;
	}

	static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
	{
		__result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
		return false;
	}
}

/// <summary>The text sizes (sp) of the phone's named text appearances, for Device.GetNamedSize.</summary>
class PhoneFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
	public double GetNamedSize(Microsoft.Maui.Controls.NamedSize size, Type targetElementType, bool useOldSizes) => size switch
	{
		Microsoft.Maui.Controls.NamedSize.Micro => 10,
		Microsoft.Maui.Controls.NamedSize.Caption => 12,
		Microsoft.Maui.Controls.NamedSize.Medium => 18,
		Microsoft.Maui.Controls.NamedSize.Large => 22,
		Microsoft.Maui.Controls.NamedSize.Title => 24,
		_ => 14
	};
}

/// <summary>The gallery and the camera give the photo file named by option; without one the user backs out (null).</summary>
class PhoneMediaPicker(string? photoFile) : IMediaPicker
{
	public bool IsCaptureSupported => true;

	FileResult? Photo => photoFile is null ? null : new FileResult(Path.GetFullPath(photoFile));

	public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Photo);

	public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => Task.FromResult(Photo is { } photo ? new List<FileResult> { photo } : []);

	public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(Photo);

	public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);

	public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => Task.FromResult(new List<FileResult>());

	public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Task.FromResult<FileResult?>(null);
}
