/*
 * Drives a booking detail screen: the page's route query supplies a booking id, and each load
 * fetches that booking through the data management service, converts it into a display model and
 * works out whether the wallet and edit actions are offered. Commands let the user cancel the
 * booking, switch to a linked booking in place, open a ticket, add the booking to a phone wallet
 * or move to an edit screen. Loading and cancelling share the IsBusy flag, so only one runs at a
 * time and a request made while busy is dropped. Id must be set, by the query or a linked booking,
 * before a load.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using PelriTia.Models;
using PelriTia.Services;
using Flurl.Http;
using StringResources = PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

public partial class BookingViewModel : BaseViewModel, IQueryAttributable
{
    /// <summary>
    /// Booking being shown; set from the navigation query or replaced when following a linked
    /// booking, then read by GetCommandAsync.
    /// </summary>
    private int Id;
    private IBookingService? bookingService;

    [ObservableProperty]
    private bool canShowWallet;

    [ObservableProperty]
    private bool canEdit;

    [ObservableProperty]
    private BookingViewModelBase? booking;

    public BookingViewModel(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {

        bookingService = serviceProvider.GetRequiredService<IBookingService>();
        // Read once at construction from configuration, so a later configuration change does not
        // affect this page.
        CanCancel = !ConfigurationService.DISABLE_BOOKINGS_CANCEL;

        // An explicit refresh passes force true, while appearance and linked-booking loads pass
        // false.
        GetCommand = new AsyncRelayCommand(() => GetCommandAsync(true));
        CancelCommand = new AsyncRelayCommand<int>(CancelCommandAsync);
        LinkedBookingCommand = new AsyncRelayCommand<int>(LinkedBookingCommandAsync);
        ViewTicketCommand = new AsyncRelayCommand<BookingTicketStandardResponseModel>(ViewTicketCommandAsync);
        AddToWalletCommand = new AsyncRelayCommand(AddToWalletCommandAsync);
        EditCommand = new AsyncRelayCommand(EditCommandAsync);
    }

    public bool CanCancel { get; }

    public IAsyncRelayCommand GetCommand { get; }

    public IAsyncRelayCommand CancelCommand { get; }
    public IAsyncRelayCommand EditCommand { get; }

    public IAsyncRelayCommand LinkedBookingCommand { get; }

    public IAsyncRelayCommand<BookingTicketStandardResponseModel> ViewTicketCommand { get; }

    public IAsyncRelayCommand AddToWalletCommand { get; }
    private async Task EditCommandAsync()
    {
        if (Booking == null)
        {
            return;
        }
        // The whole display model goes to the edit page under "Booking", so that page has it
        // without another fetch.
        await navigationService.GoToAsync("Bookings_EditBooking", new Dictionary<string, object>
        {
            {"Booking", Booking },

        });
    }
    private async Task CancelCommandAsync(int bookingId)
    {
        // Shares the busy flag with GetCommandAsync, so a cancel tapped during a load is ignored.
        if (IsBusy)
            return;

        try
        {
            IsBusy = true;
            await dataManagementService.CancelBookingAsync(bookingId);
            await Snackbar.Make(
                    StringResources.ErrorResources.BookingCancelled,
                    null,
                    "OK",
                    TimeSpan.FromSeconds(10),
                    StyleService.SnackbarSuccess(),
                    null)
                .Show();
            // Goes back only after a successful cancel; on failure the user stays here and sees
            // the error.
            await navigationService.GoBackAsync();
        }
        catch (Exception e)
        {
            await HandleException(e,
                StringResources.ErrorResources.CannotCancelBooking,
                StringResources.ErrorResources.BookingNotCancelled,
                false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task LinkedBookingCommandAsync(int linkedBookingId)
    {
        // Reuses this page: the id is swapped and the linked booking is loaded without force, with
        // no new navigation entry.
        Id = linkedBookingId;
        await GetCommandAsync(false);
    }

    private async Task ViewTicketCommandAsync(BookingTicketStandardResponseModel? ticket)
    {
        if (ticket != null)
        {
            await  navigationService.GoToAsync( "ETicket" , new Dictionary<string, object>
            {
                {"Id", ticket.Id },
                {"TripId", ticket.ActivatedTicketId },
                {"Booking", Booking}
            });
        }
    }

    private async Task AddToWalletCommandAsync()
    {
        try
        {
            // Wallet URL segment: "google" on Android and "apple" on every other platform.
            var platform = DeviceInfo.Platform == DevicePlatform.Android
                ? "google"
                : "apple";
            // The first passenger with a non-empty email supplies the address, which is the same
            // test that sets CanShowWallet.
            var passengerDetails = Booking?.PassengerDetails.FirstOrDefault(x =>
                !string.IsNullOrEmpty(x.Email));
            if (passengerDetails == null) return;
            if (Booking?.Id == null)
                return;

            // For booking 42 on Android this gives
            // {portal}/wallet/booking/42/google/?emailaddress={email}.
            var url =
                $"{ConfigurationService.GetString("url_portal")}/wallet/booking/{Booking?.Id}/{platform}/?emailaddress={passengerDetails.Email}";
            await navigationService.GoToUrl(url);
        }
        catch (Exception e)
        {

        }
    }

    internal override async Task OnAppearing()
    {
        // Starts the load on a background task without force, so OnAppearing returns without
        // waiting for it.
        _ = Task.Run(() => { GetCommandAsync(); });
    }

    public async Task GetCommandAsync(bool force = false)
    {
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            // The config is fetched first because CanEdit below reads bookingService.Config.
            await bookingService?.GetAndSetConfig()!;
            var model = await dataManagementService.GetBookingAsync(Id, force);
            Booking = BookingViewModelBase.Convert(model);
            CanShowWallet = ConfigurationService.FEATURE_WALLET && Booking?.PassengerDetails?.FirstOrDefault(x =>
                !string.IsNullOrEmpty(x.Email)) != null;
            // Edit is offered only when the config allows more than zero updates, the flow is Fare
            // and the booking is Confirmed.
            CanEdit = bookingService.Config.UpdateBookingLimit > 0 &&
                      bookingService.Config.Flow == FlowType.Fare &&
                      Booking.Status == BookingStatus.Confirmed;
        }
        catch (Exception e)
        {
            await HandleException(e,
                StringResources.ErrorResources.BookingNotFound,
                StringResources.ErrorResources.BookingNotFoundTitle,
                false);
        }
        finally
        {
            IsBusy = false;
            // Clears the refreshing state whether the load succeeded or failed.
            IsRefreshing = false;
        }


    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The query must hold an "Id" entry with a boxed int; a missing key or a value of another
        // type throws here.
        Id = (int)query[nameof(Id)];
    }

    internal override async Task OnDisappearing()
    {
        await Task.CompletedTask;
    }
}
