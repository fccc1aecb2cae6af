/*
 * Serves as the abstract base for page view models. It resolves the shared services from the
 * container, exposes app info, and mirrors loading, connectivity, environment and celebration
 * state from the visual progress service. The constructor subscribes to that service's
 * PropertyChanged and Dispose removes the handler, so each instance keeps getting updates until it
 * is disposed. Derived classes supply OnAppearing and OnDisappearing, which run through async
 * relay commands. Failures flow from HandleException to DisplayErrorMessage to a popup on the main
 * thread, and AddTicketToCartOrPayFree uses this path for both its paid and free branches.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Flurl.Http;
using Humanizer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;
using SkiaSharp.Extended.UI.Controls;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace PelriTia.Views;

public abstract partial class BaseViewModel : ObservableObject, IDisposable
{
    #region Services

    internal IServiceProvider _serviceProvider;
    internal INotificationService _notificationService;
    internal IStyleService _styleService;
    internal IAuthenticationService authenticationService;
    internal IFirebaseAnalyticsService analyticsService;
    public IFirebaseCrashlyticsService crashService;
    public IDataManagementService dataManagementService;
    public IPopupService popupService;
    /// <summary>
    /// This is the source of the loading counter and the pass-through flags below; its change
    /// events reach the view only through OnVisualProgressServicePropertyChanged.
    /// </summary>
    private readonly IVisualProgressService _visualProgressService;
    public SKConfettiSystemCollection ConfettiSystems { get; }
    public IFirebaseConfigService ConfigurationService { get; }
    public INavigationService navigationService { get; }

    #endregion

    #region Options

    [ObservableProperty]
    bool isBusy;

    /// <summary>
    /// This flag is read when IsLoading is computed, so a refresh spinner and the loading indicator
    /// are not both counted for the same work.
    /// </summary>
    [ObservableProperty]
    bool isRefreshing;

    [ObservableProperty]
    bool isLoading;

    public string AppName { get; set; }
    public string Version { get; set; }
    public string Build { get; set; }
    public string Culture { get; set; }
    /// <summary>
    /// These getters read the service on every access; bindings only refresh because the event
    /// handler re-raises their names.
    /// </summary>
    public bool HasInternet => _visualProgressService.HasInternet;

    public DMSDataUpdatingMessage IsGeneratingServiceData => _visualProgressService.IsGeneratingServiceData;

    public string Environment => _visualProgressService.Environment;

    public bool IsCelebrating => _visualProgressService.IsCelebrating;

    public IAsyncRelayCommand OnAppearingCommand { get; }

    public IAsyncRelayCommand OnDisappearingCommand { get; }

    #endregion

    #region Constructors

    /// <summary>
    /// GetRequiredService throws if any of these services is unregistered, so every one must be in
    /// the container before a derived view model is built.
    /// </summary>
    internal BaseViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _notificationService = _serviceProvider.GetRequiredService<INotificationService>();
        authenticationService = _serviceProvider.GetRequiredService<IAuthenticationService>();
        dataManagementService = _serviceProvider.GetRequiredService<IDataManagementService>();
        crashService = _serviceProvider.GetRequiredService<IFirebaseCrashlyticsService>();
        analyticsService = _serviceProvider.GetRequiredService<IFirebaseAnalyticsService>();
        popupService = _serviceProvider.GetRequiredService<IPopupService>();
        _styleService = _serviceProvider.GetRequiredService<IStyleService>();
        _visualProgressService = _serviceProvider.GetRequiredService<IVisualProgressService>();
        // The confetti collection is fetched once here and is not refreshed later.
        ConfettiSystems = _visualProgressService.GetConfettiSystems();

        ConfigurationService = _serviceProvider.GetRequiredService<IFirebaseConfigService>();
        navigationService = _serviceProvider.GetRequiredService<INavigationService>();

        AppName = AppInfo.Name;
        Version = AppInfo.VersionString;
        Build = AppInfo.BuildString;
        // InstalledUICulture is the operating system's install culture, not the thread's current
        // UI culture.
        Culture = System.Globalization.CultureInfo.InstalledUICulture.Name;

        OnAppearingCommand = new AsyncRelayCommand(OnAppearing);
        OnDisappearingCommand = new AsyncRelayCommand(OnDisappearing);

        _visualProgressService.PropertyChanged += OnVisualProgressServicePropertyChanged;
    }

    internal abstract Task OnAppearing();

    internal abstract Task OnDisappearing();

    #endregion

    #region Exception Handling

    /// <summary>
    /// When the button text is empty it is replaced with AppResources.Close. The OnButtonClicked
    /// entry is added only when an action is given, so the popup receives three or four named
    /// values.
    /// </summary>
    internal async Task DisplayErrorMessage(string title, string message, string button = "", Func<Task> buttonAction = null)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (string.IsNullOrEmpty(button))
            {
                button = AppResources.Close;
            }

            HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
            var vals = new System.Collections.Generic.Dictionary<string, object>
            {
                { "Title", title },
                { "Message", message },
                { "Button", button }
            };
            if (buttonAction != null)
            {
                vals.Add("OnButtonClicked", buttonAction);
            }
            await popupService.ShowPopupAsync<ErrorMessagingViewModel>(Shell.Current,
                IStyleService.DefaultPopupOptions,
                vals);
        });
    }

    /// <summary>
    /// Logs the exception chain to crash reporting, then, unless showMessage is false, shows an
    /// error pop-up with the title defaulting to the generic error text.
    /// </summary>
    internal async Task HandleException(Exception e, string message = "", string title = "", bool skipRecording = false, bool showMessage = true)
    {
        // HTTP 400 responses are still logged and shown, but they are not recorded as exceptions
        // in crash reporting.
        if (e is FlurlHttpException flurlEx && flurlEx.Call.Response?.StatusCode == 400)
        {
            skipRecording = true;
        }

        // A cancelled HTTP call wrapped in another exception ends here silently, with no log and
        // no popup. A FlurlHttpException thrown directly is not matched by this check.
        if (
            e.InnerException is FlurlHttpException flurlInnerEx &&
            flurlInnerEx.InnerException is TaskCanceledException)
        {
            return;
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (string.IsNullOrEmpty(title))
            {
                title = ErrorResources.Error;
            }
            // The exception's own message is preferred and falls back to the inner message. The
            // caller's message is passed to ExtractJsonApiWebExceptionMessage with that text to
            // produce what the user sees.
            var rawMessage = !string.IsNullOrEmpty(e.Message) ? e.Message : e.InnerException?.Message ?? string.Empty;
            var exceptionMessage = rawMessage.ExtractJsonApiWebExceptionMessage(message);
            // Up to three levels of messages are logged, with empty strings where an inner
            // exception is missing.
            crashService.Log(e.Message, e.InnerException?.Message ?? "", e.InnerException?.InnerException?.Message ?? "");
            crashService.Log(title, exceptionMessage);
            if (!skipRecording)
            {
                crashService.RecordException(e);
            }

            // When showMessage is false, logging and recording have already happened and only the
            // popup is skipped.
            if (!showMessage)
                return;
            HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
            await DisplayErrorMessage(title, exceptionMessage);
        });
    }

    /// <summary>
    /// The message is split on ';' and each part gets its own five-second warning snackbar. For
    /// example, "Name required;Email invalid" gives two snackbars. The lambdas are async void, so
    /// the returned task completes without waiting for the snackbars.
    /// </summary>
    internal async Task HandleValidationException(ValidationException ex)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            ex.Message.Split(';').ToList().ForEach(async x =>
            {
                HapticFeedback.Default.Perform(HapticFeedbackType.LongPress);
                await Snackbar.Make(x,
                    null,
                    "OK",
                    TimeSpan.FromSeconds(5),
                    StyleService.SnackbarWarning()).Show();
            });
        });
    }

    internal async Task NotImplmented()
    {
        await DisplayErrorMessage("Not implmented", "This method has not been implemented yet");
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// This handler forwards the service's property changes to this view model's bindings. The
    /// checks compare against this class's property names, which match the service's names.
    /// </summary>
    private async void OnVisualProgressServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IVisualProgressService.LoadingCounter))
        {
            // IsLoading is true when at least one load is running and no refresh is under way, or
            // when a refresh is under way and more loads run beside it. With a counter of 1 it is
            // false while refreshing and true otherwise; with a counter of 2 it is true either
            // way. It is recomputed only when the counter changes, not when IsRefreshing does.
            IsLoading = (_visualProgressService.LoadingCounter > 0 && !IsRefreshing) || (_visualProgressService.LoadingCounter > 1 && IsRefreshing);
        }
        if (e.PropertyName == nameof(IsCelebrating))
        {
            OnPropertyChanged(nameof(IsCelebrating));
        }
        if (e.PropertyName == nameof(HasInternet))
        {
            OnPropertyChanged(nameof(HasInternet));
        }
        if (e.PropertyName == nameof(IsGeneratingServiceData))
        {
            OnPropertyChanged(nameof(IsGeneratingServiceData));
        }
        if (e.PropertyName == nameof(Environment))
        {
            OnPropertyChanged(nameof(Environment));
        }
    }

    #endregion

    /// <summary>
    /// Disposing only detaches the handler, which ends the service's reference to this instance.
    /// </summary>
    public void Dispose()
    {
        if (_visualProgressService != null)
        {
            _visualProgressService.PropertyChanged -= OnVisualProgressServicePropertyChanged;
        }
    }

    /// <summary>
    /// A ticket with a price above zero is added to the cart and the user is taken to the Cart
    /// route. A zero-priced ticket goes through checkout at once. IsBusy is cleared in finally on
    /// both paths, even when HandleException runs.
    /// </summary>
    internal async Task AddTicketToCartOrPayFree(TicketViewModel ticket)
    {
        if (ticket.Price > 0M)
        {
            try
            {
                IsBusy = true;
                await authenticationService.EnsureIsAuthenticatedAsync();
                await dataManagementService.AddToCart(ticket.Id, 1);

                await navigationService.GoToAsync("Cart", true);
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.CannotAddToCart, ErrorResources.CannotAddToCartTitle);
            }
            finally
            {
                IsBusy = false;
            }

            return;
        }

        // Paying for an item that is 0 means it will go straight into the users ticketholder without having to present card
        try
        {
            IsBusy = true;
            await authenticationService.EnsureIsAuthenticatedAsync();

            // The cart is emptied first so it holds just this one ticket when PayFree runs.
            await dataManagementService.EmptyCart();
            await dataManagementService.AddToCart(ticket.Id, 1);
            await dataManagementService.PayFree();
            // The cache-clear message is sent after payment so that listeners drop stale tickets
            // and bookings before MyTickets is shown.
            WeakReferenceMessenger.Default.Send(new ClearMyTicketsAndBookingsCache());
            // The "///" prefix makes this an absolute Shell route, which replaces the navigation
            // stack instead of pushing onto it.
            await navigationService.GoToAsync("///MyTickets", true);
        }
        catch (Exception e)
        {
            await HandleException(e, ErrorResources.CannotAddToCart, ErrorResources.CannotAddToCartTitle);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
