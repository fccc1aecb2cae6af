// The shared harness: the stand-in server in-process on a free loopback port, and the app started against it through the phone's start.
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Firebase.RemoteConfig;
using Microsoft.AspNetCore.Builder;
using Phone;
using Server;
using Xunit;

namespace PelriTia.Tests.Phone;

/// <summary>The app lives in process-wide state (MAUI's statics, the messenger), so its tests run one at a time.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class PhoneCollection
{
	public const string Name = "phone";
}

/// <summary>One phone with the app on it, and the server it talks to. Drive it with <see cref="Do"/>; <see cref="Screen"/> is what it printed last.</summary>
public sealed class PhoneApp : IAsyncDisposable
{
	readonly WebApplication server;
	readonly string dataFolder = Path.Combine(Path.GetTempPath(), "pelritia-tests", Guid.NewGuid().ToString("N"));

	PhoneApp(WebApplication server) => this.server = server;

	/// <summary>The server goes away, as when the phone loses its network.</summary>
	public Task StopServerAsync() => server.StopAsync();

	/// <summary>The server's address: url_nsapi and url_google, with url_portal under it.</summary>
	public string ServerUrl => server.Urls.First();

	/// <summary>For the server's test routes (outbox, payments, clock).</summary>
	public HttpClient Server => new() { BaseAddress = new Uri(ServerUrl) };

	public PhoneHost Phone { get; private set; } = null!;

	public string Screen { get; private set; } = "";

	/// <summary>
	/// A new phone (its own data folder) starts the app against a new server. <paramref name="remote"/>
	/// are further Remote Config values; <paramref name="serverArgs"/> server settings, e.g. "--TokenLifetimeSeconds=5".
	/// </summary>
	public static async Task<PhoneApp> StartAsync(IDictionary<string, string>? remote = null, PhoneOptions? options = null, params string[] serverArgs)
	{
		var app = new PhoneApp(await ServerHost.StartAsync(0, serverArgs));
		app.Launch(remote, options);
		return app;
	}

	void Launch(IDictionary<string, string>? remote, PhoneOptions? options)
	{
		var values = FirebaseRemoteConfig.RemoteValues;
		values.Clear();
		values["url_nsapi"] = values["url_google"] = ServerUrl;
		values["url_portal"] = ServerUrl + "/portal";
		foreach (var (key, value) in remote ?? new Dictionary<string, string>())
			values[key] = value;
		Phone = PhoneHost.Start(dataFolder, options);
		Screen = Phone.Show();
	}

	/// <summary>The app is closed and started again on the same phone, which keeps what the app stored.</summary>
	public void Restart(IDictionary<string, string>? remote = null, PhoneOptions? options = null)
	{
		Phone.Dispose();
		Launch(remote, options);
	}

	/// <summary>One phone command (show, tap, enter, pick, go, back, flyout, link, push, token); returns the screen.</summary>
	public string Do(string command) => Screen = Phone.Command(command);

	/// <summary>An account made on the server, as on another device.</summary>
	public async Task RegisterAsync(string email, string password, string firstName, string lastName) =>
		(await Server.PostAsJsonAsync("/api/account/register",
			new { Username = email, Password = password, Terms = true, FirstName = firstName, LastName = lastName, client_id = "test" })).EnsureSuccessStatusCode();

	/// <summary>The user's own calls to the server, as another device of theirs would make them.</summary>
	public async Task<HttpClient> SignedInClientAsync(string email, string password)
	{
		var login = await (await Server.PostAsJsonAsync("/api/account/login", new { Username = email, Password = password, client_id = "test" })).Content.ReadFromJsonAsync<JsonObject>();
		var client = Server;
		client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)login!["access_token"]);
		return client;
	}

	/// <summary>The login page as the app opens it: the e-mail, the password, terms ticked, Next; returns the screen.</summary>
	public string LogIn(string email, string password)
	{
		Do($"enter \"Email address\" {email}");
		Do($"enter Password {password}");
		Do("tap switch");
		return Do("tap Next");
	}

	public async ValueTask DisposeAsync()
	{
		Phone?.Dispose();
		await server.DisposeAsync();
		if (Directory.Exists(dataFolder))
			Directory.Delete(dataFolder, true);
	}
}
