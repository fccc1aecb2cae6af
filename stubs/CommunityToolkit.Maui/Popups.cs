// Stands in for CommunityToolkit.Maui: popups shown as modal pages, IPopupService, options and results.
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;

namespace CommunityToolkit.Maui.Views
{
	/// <summary>The content of a popup; it is shown inside a modal page.</summary>
	public class Popup : ContentView
	{
		public Popup()
		{
			Margin = Options.PopupDefaults.Margin;
			Padding = Options.PopupDefaults.Padding;
			BackgroundColor = Options.PopupDefaults.BackgroundColor;
		}

		public event EventHandler? Opened;

		public event EventHandler? Closed;

		internal void OnOpened() => Opened?.Invoke(this, EventArgs.Empty);

		internal void OnClosed() => Closed?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>A popup that closes with a result of type <typeparamref name="T"/>.</summary>
	public class Popup<T> : Popup
	{
	}
}

namespace CommunityToolkit.Maui.Core
{
	public interface IPopupResult
	{
	}

	public interface IPopupResult<out T> : IPopupResult
	{
		T? Result { get; }
	}

	sealed record PopupResult<T>(T? Result) : IPopupResult<T>;
}

namespace CommunityToolkit.Maui
{
	/// <summary>How a screen draws a popup; without a screen nothing reads them.</summary>
	public interface IPopupOptions
	{
	}

	public class PopupOptions : IPopupOptions
	{
		public bool CanBeDismissedByTappingOutsideOfPopup { get; set; }
		public Shape? Shape { get; set; }
		public Shadow? Shadow { get; set; }
	}

	public interface IPopupService
	{
		/// <summary>Shows the popup registered for <typeparamref name="TViewModel"/> without waiting for it.</summary>
		void ShowPopup<TViewModel>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull;

		Task<IPopupResult> ShowPopupAsync<TViewModel>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull;

		Task<IPopupResult<TResult>> ShowPopupAsync<TViewModel, TResult>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull;

		/// <summary>Closes the top popup on the page's navigation without a result.</summary>
		Task ClosePopupAsync(Page page);

		Task ClosePopupAsync<T>(Page page, T result);

		Task ClosePopupAsync<T>(INavigation navigation, T result);
	}

	/// <summary>
	/// Resolves the view registered with AddTransientPopup for the view model, binds it, hands it the
	/// parameters and pushes it as a modal page; the caller's task ends when that page is popped.
	/// </summary>
	sealed class PopupService(IServiceProvider services) : IPopupService
	{
		public void ShowPopup<TViewModel>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull
			=> _ = ShowAsync<TViewModel>(page, shellParameters);

		public async Task<IPopupResult> ShowPopupAsync<TViewModel>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull
			=> new PopupResult<object>(await ShowAsync<TViewModel>(page, shellParameters));

		public async Task<IPopupResult<TResult>> ShowPopupAsync<TViewModel, TResult>(Page page, IPopupOptions? options = null, IDictionary<string, object>? shellParameters = null)
			where TViewModel : notnull
		{
			var result = await ShowAsync<TViewModel>(page, shellParameters);
			return new PopupResult<TResult>(result is TResult value ? value : default);
		}

		public Task ClosePopupAsync(Page page) => CloseAsync(page.Navigation, null);

		public Task ClosePopupAsync<T>(Page page, T result) => CloseAsync(page.Navigation, result);

		public Task ClosePopupAsync<T>(INavigation navigation, T result) => CloseAsync(navigation, result);

		async Task<object?> ShowAsync<TViewModel>(Page page, IDictionary<string, object>? shellParameters)
			where TViewModel : notnull
		{
			var popup = services.GetRequiredKeyedService<Popup>(typeof(TViewModel));
			if (popup.BindingContext is not TViewModel viewModel)
				popup.BindingContext = viewModel = services.GetRequiredService<TViewModel>();
			if (shellParameters is not null && viewModel is IQueryAttributable queryAttributable)
				queryAttributable.ApplyQueryAttributes(shellParameters);

			var popupPage = new PopupPage(popup);
			await page.Navigation.PushModalAsync(popupPage, false);
			popup.OnOpened();
			return await popupPage.Closed;
		}

		/// <summary>
		/// Closes the top popup wherever it stands: pages pushed over it since it opened are lifted off
		/// and put back, through the window's page (the popup's own navigation ends with the popup).
		/// </summary>
		static async Task CloseAsync(INavigation navigation, object? result)
		{
			if (navigation.ModalStack.OfType<PopupPage>().LastOrDefault() is not { Window.Page.Navigation: var windowNavigation } popupPage)
				throw new InvalidOperationException("No popup is open.");
			popupPage.Result = result;
			var above = windowNavigation.ModalStack.SkipWhile(p => p != popupPage).Skip(1).ToList();
			for (var i = 0; i <= above.Count; i++)
				await windowNavigation.PopModalAsync(false);
			foreach (var page in above)
				await windowNavigation.PushModalAsync(page, false);
		}
	}

	/// <summary>
	/// The modal page that holds an open popup as its Content. However it is popped (by the service
	/// or by the back button), the popup raises Closed and the caller gets the result set before.
	/// </summary>
	sealed class PopupPage : ContentPage
	{
		readonly TaskCompletionSource<object?> closed = new(TaskCreationOptions.RunContinuationsAsynchronously);

		public PopupPage(Popup popup) => Content = popup;

		public object? Result { get; set; }

		public Task<object?> Closed => closed.Task;

		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (Parent is null && !closed.Task.IsCompleted)
			{
				((Popup)Content).OnClosed();
				closed.TrySetResult(Result);
			}
		}
	}
}
