/*
 * A view model for one ticket screen. When the page appears it blocks NFC payment and loads the
 * ticket in the background. Each load arms an expiry countdown, which leaves the page and shows a
 * snackbar when the ticket expires. If the refresh date comes before expiry, a refresh countdown
 * fires 30 seconds early and forces a reload. The QR and terms popups share one cancellation token
 * source, which is cleared on expiry or when the page disappears. Subclasses must set TicketId and
 * TripId through ApplyQueryAttributes before the page appears.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Converters;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views;
using PelriTia.Views.Account;
using PelriTia.Views.Messaging;
using System.Globalization;
using Color = Microsoft.Maui.Graphics.Color;

namespace PelriTia.Views.Tickets;

public abstract partial class BaseTicketViewModel : BaseViewModel, IQueryAttributable
{
    /// <summary>
    /// Filled in by the subclass from navigation query values and passed to the data service on
    /// every load.
    /// </summary>
    internal int TicketId;
    internal int? TripId;

    [ObservableProperty]
    TicketItem ticket;

    /// <summary>
    /// Created once in the constructor, re-armed by each load and reset when the page disappears.
    /// </summary>
    public CountdownViewModel ExpiryDateCountdown { get; }
    public CountdownViewModel RefreshDateCountdown { get; }

    [ObservableProperty]
    bool isRefreshTicket;

    [ObservableProperty]
    bool showProfileImage;

    private readonly INFCService NFCService;

    public IAsyncRelayCommand GetCommand { get; }
    public IAsyncRelayCommand ShowTermsCommand { get; }
    public IAsyncRelayCommand ShowQRCommand { get; }
    /// <summary>
    /// A new source is created before each popup and its token is passed in the popup parameters,
    /// so expiry or leaving the page can cancel an open popup.
    /// </summary>
    private CancellationTokenSource _popupCancellationTokenSource;

    /// <summary>
    /// Cancels and disposes any current source, then either replaces it or sets it to null so that
    /// nothing remains cancellable.
    /// </summary>
    private void ResetPopupCancellationToken(bool andSetToNull = false)
    {
        _popupCancellationTokenSource?.Cancel();
        _popupCancellationTokenSource?.Dispose();
        _popupCancellationTokenSource = andSetToNull ? null : new CancellationTokenSource();
    }

    private async Task ShowQRCommandAsync()
    {
        try
        {
            ResetPopupCancellationToken(andSetToNull: false);

            var converter = new Base64ImageSourceConverter();
            var dict = new Dictionary<string, object>
            {
                { "Title", AppResources.PresentToReader },
                { "Button", AppResources.Close },
                { "IsSquare", true },
                { "CancellationToken", _popupCancellationTokenSource?.Token },
                { "NFCService", NFCService }
            };

            // The "Image" entry is added only when the barcode's Base64 text converts to a
            // StreamImageSource; otherwise the popup gets no image.
            if(converter != null && converter.Convert(Ticket.Barcode.Base64, typeof(StreamImageSource),null, CultureInfo.CurrentCulture) is StreamImageSource imageSource)
                dict.Add("Image", imageSource);
            
            // Waits until the popup closes, then clears the token source.
            await popupService.ShowPopupAsync<ImageDetailMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions, dict);

            ResetPopupCancellationToken(andSetToNull: true);
        }
        catch (Exception ex)
        {
            HandleException(ex, "We could not show the QR Code");
        }
    }

    private async Task ShowTermsCommandAsync()
    {
        ResetPopupCancellationToken(andSetToNull: false);
        // The terms text falls back to an empty string when the ticket or its details are null.
        await popupService.ShowPopupAsync<GenericMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions,
            new Dictionary<string, object>
            {
                { "Title", AppResources.TermsAndConditions },
                { "Message", Ticket?.Details?.Terms ?? "" },
                { "Button", AppResources.Close },
                { "CancellationToken", _popupCancellationTokenSource?.Token }
            });
        ResetPopupCancellationToken(andSetToNull: true);
    }

    public BaseTicketViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        NFCService = serviceProvider.GetRequiredService<INFCService>();
        ExpiryDateCountdown = new CountdownViewModel("");
        RefreshDateCountdown = new CountdownViewModel("");
        // A manual refresh forces a reload, while OnAppearing loads with force set to false.
        GetCommand = new AsyncRelayCommand(() => GetCommandAsync(force: true));
        ShowTermsCommand = new AsyncRelayCommand(ShowTermsCommandAsync);
        ShowQRCommand = new AsyncRelayCommand(ShowQRCommandAsync);
    }

    internal override async Task OnAppearing()
    {
        // Payment stays blocked while the ticket is on screen and is unblocked in OnDisappearing.
        NFCService.BlockPayment();
        Task.Run(() =>
        {
            GetCommandAsync(force: false);
        });
    }

    public async Task GetCommandAsync(bool force)
    {
        if (IsRefreshing && IsBusy)
            return;

        try
        {
            // Both flags are set together and cleared in finally, so the guard above sees them
            // while a load is running.
            IsBusy = IsRefreshing = true;

            Ticket = await dataManagementService.GetMyTicketByIdAsync(TicketId, TripId, force);

            ExpiryDateCountdown.SetExpiry(Ticket.ExpiryDate, TicketExpired);

            // For example, with refresh at 10:00 and expiry at 12:00 the refresh countdown is
            // armed for 09:59:30.
            IsRefreshTicket = Ticket.RefreshDate < Ticket.ExpiryDate;

            ShowProfileImage = !ConfigurationService.OPTION_DISABLE_PROFILE_IMAGE;

            if(IsRefreshTicket)
                RefreshDateCountdown.SetExpiry(Ticket.RefreshDate.AddSeconds(-30), TicketNeedsRefreshing);

        }
        catch (Exception ex)
        {
            // If the ticket cannot be loaded, the error is shown and the page is left.
            await HandleException(ex, ErrorResources.CannotViewTicketTitle, ErrorResources.TicketNotAvailable);
            await navigationService.GoBackAsync();
        }
        finally
        {
            IsBusy = IsRefreshing = false;
        }
    }

    private async Task TicketNeedsRefreshing()
    {
        // A forced reload fetches new dates and re-arms both countdowns.
        await GetCommandAsync(force: true);
    }

    private async Task TicketExpired()
    {
        // Clears the popup token before navigating away from the expired ticket.
        ResetPopupCancellationToken(andSetToNull: true);
        await navigationService.GoBackAsync();
        await Snackbar.Make(ErrorResources.MTicketExpired, duration: TimeSpan.FromSeconds(8), visualOptions: StyleService.SnackbarError()).Show();
    }

    internal override async Task OnDisappearing()
    {
        ResetPopupCancellationToken(andSetToNull: true);
        NFCService.UnblockPayment();
        ExpiryDateCountdown.Reset();
        RefreshDateCountdown.Reset();
    }

    /// <summary>
    /// Implementations must set TicketId and TripId here, because every load reads them.
    /// </summary>
    public abstract void ApplyQueryAttributes(IDictionary<string, object> query);
}
