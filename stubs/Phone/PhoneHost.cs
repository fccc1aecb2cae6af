// Stands in for the phone: starts the app as Android does, then takes the user's touches as commands and prints the screen after each.
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Handlers;

namespace Phone;

public sealed class PhoneOptions
{
	/// <summary>Where the phone says it is; null: no position fix.</summary>
	public Location? Location { get; set; }

	/// <summary>The photo the gallery or camera gives; null: the user backs out.</summary>
	public string? PhotoFile { get; set; }
}

public sealed class PhoneHost : IDisposable
{
	static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300), Patience = TimeSpan.FromSeconds(20);

	readonly UiThread ui;
	readonly Screen screen = new();
	readonly List<string> events = new();
	readonly List<AlertArguments> alerts = new();
	readonly List<Exception> crashes = new();
	int notificationsShown;

	/// <summary>
	/// Starts the app as Android does: the Essentials a phone has (kept in <paramref name="dataFolder"/>,
	/// so a second start with the same folder finds what the first stored), one UI thread, then the
	/// application named in the manifest and the launcher activity. Returns once the app is idle.
	/// </summary>
	public static PhoneHost Start(string dataFolder, PhoneOptions? options = null) => new(Directory.CreateDirectory(dataFolder).FullName, options ?? new());

	PhoneHost(string dataFolder, PhoneOptions options)
	{
		Network.Listen();
		ui = new UiThread(Crashed);
		Essentials.Install(dataFolder, options, ui, Report);
		// A new process: nothing of an app started before is listening.
		WeakReferenceMessenger.Default.Reset();
		ui.Run(() =>
		{
			var type = Assembly.Load("PelriTia").GetTypes().Single(t => t.IsDefined(typeof(ApplicationAttribute)));
			var app = (Android.App.Application)Activator.CreateInstance(type)!;
			app.OnCreate();
			// As the activity's platform window does: the window is drawn, its shown page with it,
			// before the activity tells the app that it has started.
			Microsoft.Maui.Controls.Application.Current!.ChildAdded += (_, e) =>
			{
				if (e.Element is not Window window)
					return;
				var handler = new WindowHandler();
				handler.SetMauiContext(new MauiContext(((IPlatformApplication)app).Services));
				window.Handler = handler;
				var alertScreen = DispatchProxy.Create(AlertManagerType, typeof(AlertScreen));
				((AlertScreen)alertScreen).Phone = this;
				AlertManager.SetValue(window, alertScreen);
				if (window.Page is Shell shell)
					shell.Navigated += (_, _) => ShowCurrentPage();
				ShowCurrentPage();
			};
			app.StartActivity(app.PackageManager.GetLaunchIntentForPackage(app.PackageName)!);
			return true;
		}).GetAwaiter().GetResult();
		WaitIdle();
	}

	static readonly Type AlertManagerType = typeof(Shell).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager")!;
	static readonly PropertyInfo AlertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!;

	/// <summary>Every exception the UI thread did not catch since the start.</summary>
	public IReadOnlyList<Exception> Crashes { get { lock (crashes) return crashes.ToList(); } }

	void Crashed(Exception e)
	{
		lock (crashes)
			crashes.Add(e);
		Report($"crash: {e.GetType().Name}: {e.Message}");
	}

	void Report(string what)
	{
		lock (events)
			events.Add(what);
	}

	internal void Alert(AlertArguments alert)
	{
		lock (alerts)
			alerts.Add(alert);
	}

	static Shell? Shell => Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page as Shell;

	static Android.App.Activity? Activity => Platform.CurrentActivity;

	/// <summary>
	/// What the platform's renderer does for the page it shows: without one, MAUI creates a shell
	/// content's page only when asked. True when a page was created.
	/// </summary>
	static bool ShowCurrentPage()
	{
		if (Shell is not { } shell)
			return false;
		shell.IsPlatformEnabled = true;
		var content = shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController;
		var created = content != null && content.Page == null && content.GetOrCreateContent() != null;
		foreach (var page in shell.Navigation.ModalStack.Append(shell.CurrentPage))
			if (page != null)
			{
				page.IsPlatformEnabled = true;
				// A map on the page gets its handler, as the platform's map view would.
				foreach (var map in page.GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.Maps.Map>().Where(m => m.Handler == null))
					Microsoft.Maui.Platform.ElementExtensions.ToHandler(map, shell.Window.Handler!.MauiContext!);
			}
		return created;
	}

	/// <summary>Waits until nothing has run on the UI thread, the network or the thread pool for a moment.</summary>
	void WaitIdle()
	{
		var clock = Stopwatch.StartNew();
		do
		{
			// Quiet is counted in looks 10 ms apart, not in time, so a pause of the whole process (a long GC, a busy machine) is not taken for quiet.
			var looks = 0;
			while (clock.Elapsed < Patience && looks * 10 < Quiet.TotalMilliseconds)
			{
				looks = ui.IsBusy || Network.IsBusy || ThreadPool.PendingWorkItemCount > 0 ? 0 : looks + 1;
				Thread.Sleep(10);
			}
		}
		while (clock.Elapsed < Patience && ui.Run(ShowCurrentPage).GetAwaiter().GetResult());
	}

	/// <summary>Runs the touch on the UI thread, lets the app settle, and prints the screen.</summary>
	string TouchAsync(Func<Task<string?>> touch)
	{
		try
		{
			var task = ui.Run(touch);
			if (task.Wait(Patience) && task.Result is { } note)
				Report(note);
		}
		catch (AggregateException e)
		{
			Report($"error: {e.InnerException?.Message}");
		}
		WaitIdle();
		return Print();
	}

	string Touch(Func<string?> touch) => TouchAsync(() => Task.FromResult(touch()));

	public string Show() => Touch(() => null);

	/// <summary>The first visible element whose text or AutomationId holds <paramref name="text"/>: an alert's button, an element of the top popup, a flyout entry, a toolbar item, or an element of the page.</summary>
	public string Tap(string text) => Touch(() =>
	{
		lock (alerts)
		{
			foreach (var alert in alerts.Where(a => !a.Result.Task.IsCompleted))
				if (text.Equals(alert.Accept, StringComparison.OrdinalIgnoreCase) || text.Equals(alert.Cancel, StringComparison.OrdinalIgnoreCase))
				{
					alert.SetResult(text.Equals(alert.Accept, StringComparison.OrdinalIgnoreCase));
					return null;
				}
		}
		if (Shell is not { } shell)
			return "the app is closed";
		// A popup is a dialog over everything, the open flyout too, and takes the touches.
		if (shell.FlyoutIsPresented && !Popups(shell).Any())
		{
			if (Screen.Find(FlyoutLines(shell), text) is not { } entry)
				return $"nothing to tap at '{text}'";
			if (entry.Element is BaseShellItem or MenuItem)
			{
				shell.FlyoutIsPresented = false;
				((IShellController)shell).OnFlyoutItemSelected(entry.Element);
				return null;
			}
			return Press(entry, text);
		}
		if (Popups(shell).LastOrDefault() is null && UnderPopups(shell)?.ToolbarItems.FirstOrDefault(t => text.Equals(t.Text, StringComparison.OrdinalIgnoreCase)) is IMenuItemController item)
		{
			item.Activate();
			return null;
		}
		return Screen.Find(TopLines(shell), text) is { } line ? Press(line, text) : $"nothing to tap at '{text}'";
	});

	static string? Press(Line line, string text) => Screen.TapTarget(line) is not { } target ? $"'{text}' takes no tap"
		: target() is "disabled" ? $"'{text}' is disabled" : null;

	/// <summary>Types into the entry, editor or search bar found by placeholder, AutomationId or the label before it; a search bar then searches, an entry gets the keyboard's return key.</summary>
	public string Enter(string field, string text) => Touch(() =>
	{
		if (Field(field, l => l.Element is InputView) is not InputView input)
			return $"no field '{field}'";
		input.Text = text;
		if (input is SearchBar search)
			((ISearchBarController)search).OnSearchButtonPressed();
		if (input is Entry entry)
			((IEntryController)entry).SendCompleted();
		return null;
	});

	/// <summary>Chooses a picker item by its text, a date (yyyy-MM-dd) or a time (HH:mm).</summary>
	public string Pick(string field, string value) => Touch(() =>
	{
		switch (Field(field, l => l.Element is Picker or DatePicker or TimePicker))
		{
			case Picker picker:
				var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => i.Equals(value, StringComparison.OrdinalIgnoreCase))
					?? picker.Items.FirstOrDefault(i => i.Contains(value, StringComparison.OrdinalIgnoreCase)) ?? "");
				if (index < 0)
					return $"no '{value}' in '{field}'";
				picker.SelectedIndex = index;
				return null;
			case DatePicker date:
				date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
				return null;
			case TimePicker time:
				time.Time = TimeSpan.ParseExact(value, @"hh\:mm", System.Globalization.CultureInfo.InvariantCulture);
				return null;
			default:
				return $"no picker '{field}'";
		}
	});

	/// <summary>The field whose own words or AutomationId match, else the first field after a label that matches.</summary>
	Element? Field(string name, Func<Line, bool> isField)
	{
		if (Shell is not { } shell)
			return null;
		var lines = TopLines(shell);
		if (Screen.Find(lines, name, isField) is { } line)
			return line.Element;
		var label = Screen.Find(lines, name, l => l.Element is Label);
		return label == null ? null : lines.Skip(lines.IndexOf(label)).FirstOrDefault(isField)?.Element;
	}

	/// <summary>Pulls down the shown page's RefreshView, as a finger does: it starts refreshing, which runs its command.</summary>
	public string Refresh() => Touch(() =>
	{
		if (Shell is not { } shell)
			return "the app is closed";
		if (TopLines(shell).Select(l => Holder<RefreshView>(l.Element)).FirstOrDefault(r => r != null) is not { } refresh)
			return "nothing to pull";
		if (!refresh.IsEnabled)
			return "the refresh is disabled";
		refresh.IsRefreshing = true;
		return null;
	});

	/// <summary>Scrolls the shown page's collection to its end, as a finger does: one that loads more near its end (RemainingItemsThreshold) is told so.</summary>
	public string Scroll() => Touch(() =>
	{
		if (Shell is not { } shell)
			return "the app is closed";
		if (TopLines(shell).Select(l => l.Items).FirstOrDefault(i => i != null) is not { } items)
			return "nothing to scroll";
		if (items.RemainingItemsThreshold >= 0 && items.ItemsSource?.Cast<object>().Any() == true)
			items.SendRemainingItemsThresholdReached();
		return null;
	});

	/// <summary>The nearest element of type <typeparamref name="T"/> that holds <paramref name="element"/>, or itself.</summary>
	static T? Holder<T>(Element? element) where T : Element
	{
		while (element != null && element is not T)
			element = element.Parent;
		return element as T;
	}

	public string Go(string route) => TouchAsync(async () =>
	{
		await Shell!.GoToAsync(route);
		return null;
	});

	/// <summary>Closes an alert, the top popup or the flyout; else Android's back button.</summary>
	public string Back() => TouchAsync(async () =>
	{
		lock (alerts)
		{
			if (alerts.LastOrDefault(a => !a.Result.Task.IsCompleted) is { } alert)
			{
				alert.SetResult(false);
				return null;
			}
		}
		if (Shell is { FlyoutIsPresented: true } shell && !Popups(shell).Any())
			shell.FlyoutIsPresented = false;
		else if (Shell?.Navigation.ModalStack.Count > 0)
			await Shell.Navigation.PopModalAsync();
		else
			Activity?.OnBackPressed();
		return null;
	});

	/// <summary>Opens the flyout, unless a modal page or popup covers the shell, as on Android.</summary>
	public string Flyout() => Touch(() =>
	{
		if (Shell!.Navigation.ModalStack.Count > 0)
			return "a modal page covers the flyout";
		Shell.FlyoutIsPresented = true;
		return null;
	});

	/// <summary>An app link, as Android hands a VIEW intent to the running single-top activity.</summary>
	public string Link(string url) => Touch(() =>
	{
		new Instrumentation().CallActivityOnNewIntent(Activity!, new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
		return null;
	});

	/// <summary>
	/// A Firebase message: its title and body are the given "title"/"body" (else "subject"/"message"),
	/// the rest is data. It arrives off the UI thread as on Android; the user then taps the
	/// notification it posts.
	/// </summary>
	public string Push(IReadOnlyDictionary<string, string> message)
	{
		var data = message.Where(p => p.Key is not ("title" or "body")).ToDictionary();
		var title = message.GetValueOrDefault("title") ?? data.GetValueOrDefault("subject");
		var body = message.GetValueOrDefault("body") ?? data.GetValueOrDefault("message");
		var before = Notifications.Posted.Count;
		try
		{
			Task.Run(() => FirebaseMessaging.Instance.Push(data, title, body)).Wait();
		}
		catch (AggregateException e)
		{
			Crashed(e.InnerException!);
		}
		return Touch(() =>
		{
			Notifications.Posted.Skip(before).LastOrDefault().Notification?.ContentIntent?.Send();
			return null;
		});
	}

	/// <summary>Firebase gives the phone a new token.</summary>
	public string Token(string token)
	{
		Task.Run(() => FirebaseMessaging.Instance.SetToken(token)).Wait();
		return Show();
	}

	/// <summary>One command line: show, tap TEXT, enter FIELD TEXT, pick FIELD VALUE, refresh, scroll, go ROUTE, back, flyout, link URL, push key=value ..., token NEW.</summary>
	public string Command(string line)
	{
		var words = Words(line);
		string Rest(int from) => string.Join(" ", words.Skip(from));
		return words.FirstOrDefault()?.ToLowerInvariant() switch
		{
			null or "show" => Show(),
			"tap" => Tap(Rest(1)),
			"enter" when words.Count > 1 => Enter(words[1], Rest(2)),
			"pick" when words.Count > 2 => Pick(words[1], Rest(2)),
			"refresh" => Refresh(),
			"scroll" => Scroll(),
			"go" => Go(Rest(1)),
			"back" => Back(),
			"flyout" => Flyout(),
			"link" => Link(Rest(1)),
			"push" => Push(words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.ElementAtOrDefault(1) ?? "")),
			"token" => Token(Rest(1)),
			_ => $"? {line}\ncommands: show, tap TEXT, enter FIELD TEXT, pick FIELD VALUE (TEXT#N, FIELD#N: the Nth match), refresh, scroll, go ROUTE, back, flyout, link URL, push key=value ..., token NEW, quit\n",
		};
	}

	/// <summary>Words split at spaces; "double quotes" keep spaces in one word (key="a b" too), and "" is an empty word (a field with no name).</summary>
	static List<string> Words(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, hadQuotes = false;
		foreach (var c in line.Trim() + " ")
		{
			if (c == '"')
				(quoted, hadQuotes) = (!quoted, true);
			else if (c == ' ' && !quoted)
			{
				if (word.Length > 0 || hadQuotes)
					words.Add(word.ToString());
				word.Clear();
				hadQuotes = false;
			}
			else
				word.Append(c);
		}
		return words;
	}

	static NotificationManager Notifications => (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService)!;

	static bool IsPopup(Page page) => page is ContentPage { Content: Popup };

	static IEnumerable<Page> Popups(Shell shell) => shell.Navigation.ModalStack.Where(IsPopup);

	/// <summary>The page the popups cover: the top modal page that is no popup, else the top of the current section.</summary>
	static Page? UnderPopups(Shell shell) =>
		shell.Navigation.ModalStack.LastOrDefault(p => !IsPopup(p))
		?? shell.CurrentItem?.CurrentItem?.Stack.LastOrDefault(p => p != null)
		?? (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page;

	/// <summary>What a finger can reach: the top popup, else the page.</summary>
	List<Line> TopLines(Shell shell) => Popups(shell).LastOrDefault() is { } popup ? screen.Draw(popup) : UnderPopups(shell) is { } page ? screen.Draw(page) : [];

	List<Line> FlyoutLines(Shell shell)
	{
		var controller = (IShellController)shell;
		var lines = controller.FlyoutHeader is { } header ? screen.Draw(header) : [];
		foreach (var element in controller.GenerateFlyoutGrouping().SelectMany(g => g))
			lines.Add(new Line(element, (element as BaseShellItem)?.Title ?? (element as MenuItem)?.Text ?? "", 0, null, null, null));
		if (controller.FlyoutFooter is { } footer)
			lines.AddRange(screen.Draw(footer));
		return lines;
	}

	/// <summary>
	/// The screen: open alerts, then the popups (top first) over the flyout when it is open, else over
	/// the page (its title and location, toolbar and elements); then what happened since the last command.
	/// </summary>
	string Print() => ui.Run(() =>
	{
		var text = new StringBuilder();
		lock (alerts)
			foreach (var alert in alerts.Where(a => !a.Result.Task.IsCompleted))
				text.AppendLine($"** {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"({b})")));
		if (Shell is not { } shell)
			text.AppendLine("(the app is closed)");
		else
		{
			foreach (var popup in Popups(shell).Reverse())
			{
				text.AppendLine("-- popup --");
				Append(text, screen.Draw(popup));
			}
			if (shell.FlyoutIsPresented)
			{
				text.AppendLine("== flyout ==");
				Append(text, FlyoutLines(shell));
			}
			else if (UnderPopups(shell) is { } page)
			{
				text.AppendLine($"== {page.Title} ({shell.CurrentState?.Location}) ==");
				if (page.ToolbarItems.Count > 0)
					text.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"({t.Text})")));
				Append(text, screen.Draw(page));
			}
		}
		var posted = Notifications.Posted;
		foreach (var (_, notification) in posted.Skip(notificationsShown))
			Report($"notification: {notification.Title}: {notification.Text}");
		notificationsShown = posted.Count;
		while (Toast.Shown.TryDequeue(out var toast))
			Report($"toast: {toast}");
		while (Snackbar.Shown.TryDequeue(out var snackbar))
			Report($"snackbar: {snackbar}");
		lock (events)
		{
			foreach (var e in events)
				text.AppendLine($"> {e}");
			events.Clear();
		}
		return text.ToString();
	}).GetAwaiter().GetResult();

	static void Append(StringBuilder text, List<Line> lines)
	{
		View? item = null;
		foreach (var line in lines)
		{
			var first = line.ItemView != null && line.ItemView != item;
			item = line.ItemView;
			text.Append(' ', 2 * line.Depth).AppendLine((first ? "- " : "") + line.Text);
		}
	}

	/// <summary>The app's activity stops and finishes, as when the user leaves it; then the UI thread ends.</summary>
	public void Dispose()
	{
		try
		{
			ui.Run(() =>
			{
				Activity?.Finish();
				return true;
			}).Wait(Patience);
		}
		finally
		{
			ui.Stop();
		}
	}

	/// <summary>
	/// The platform's window handler, as far as the app needs one: it hands the window's elements the
	/// MauiContext whose services create a shell content's page and a route's page. It draws nothing.
	/// </summary>
	sealed class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowHandler>())
	{
		protected override object CreatePlatformElement() => new();
	}

	/// <summary>The window's alert manager: an alert stays on the screen until a button is tapped.</summary>
	public class AlertScreen : DispatchProxy
	{
		internal PhoneHost? Phone;

		protected override object? Invoke(MethodInfo? method, object?[]? args)
		{
			if (method?.Name == "RequestAlert" && args?[1] is AlertArguments alert)
				Phone?.Alert(alert);
			return null;
		}
	}
}

/// <summary>Counts the app's HTTP requests in flight, from the events HttpClient raises.</summary>
static class Network
{
	static int inFlight;

	/// <summary>Starts counting; requests already under way are not counted.</summary>
	public static void Listen() { }

	static Network() => DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
	{
		if (listener.Name == "HttpHandlerDiagnosticListener")
			listener.Subscribe(new Observer<KeyValuePair<string, object?>>(e =>
			{
				if (e.Key == "System.Net.Http.HttpRequestOut.Start")
					Interlocked.Increment(ref inFlight);
				else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
					Interlocked.Decrement(ref inFlight);
			}), (_, _, _) => true);
	}));

	public static bool IsBusy => Volatile.Read(ref inFlight) > 0;

	sealed class Observer<T>(Action<T> next) : IObserver<T>
	{
		public void OnNext(T value) => next(value);
		public void OnCompleted() { }
		public void OnError(Exception error) { }
	}
}
