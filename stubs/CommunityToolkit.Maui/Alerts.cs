// Stands in for CommunityToolkit.Maui: toasts and snackbars, recorded for the phone to print.
using System.Collections.Concurrent;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
	public enum ToastDuration
	{
		Short,
		Long
	}

	public interface IToast
	{
		Task Show(CancellationToken token = default);
	}

	public interface ISnackbar
	{
		/// <summary>Shows the snackbar; true once it is shown.</summary>
		Task<bool> Show(CancellationToken token = default);
	}

	public class SnackbarOptions
	{
		public Color? BackgroundColor { get; set; }
		public Color? TextColor { get; set; }
		public Microsoft.Maui.Font Font { get; set; }
		public Color? ActionButtonTextColor { get; set; }
		public Microsoft.Maui.Font ActionButtonFont { get; set; }
	}
}

namespace CommunityToolkit.Maui.Alerts
{
	public class Toast : IToast
	{
		Toast(string text) => Text = text;

		/// <summary>The text of each toast shown, oldest first, until the screen takes it.</summary>
		public static ConcurrentQueue<string> Shown { get; } = new();

		string Text { get; }

		public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
			=> new Toast(message);

		public Task Show(CancellationToken token = default)
		{
			Shown.Enqueue(Text);
			return Task.CompletedTask;
		}
	}

	public class Snackbar : ISnackbar
	{
		Snackbar(string text) => Text = text;

		/// <summary>The text of each snackbar shown, oldest first, until the screen takes it.</summary>
		public static ConcurrentQueue<string> Shown { get; } = new();

		string Text { get; }

		public static ISnackbar Make(string text, Action? action = null, string actionButtonText = "OK", TimeSpan? duration = null,
			SnackbarOptions? visualOptions = null, IView? anchor = null)
			=> new Snackbar(text);

		public Task<bool> Show(CancellationToken token = default)
		{
			Shown.Enqueue(Text);
			return Task.FromResult(true);
		}
	}
}
