/*
 * Edits an existing booking by rebooking it onto another departure. The booking arrives through
 * navigation query attributes, which prefill the search form with its stops, travel date and
 * passenger counts per type. The query command validates that form and loads matching outbound
 * departures. Picking one sends the booking's Id and the departure's Id to the booking service,
 * shows a snackbar and navigates back. ApplyQueryAttributes must run before a departure is
 * selected, since it is the only place Booking is assigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Alerts;
using PelriTia.Models;
using PelriTia.Services;

using PelriTia.Resources.StringResources;
using System.ComponentModel.DataAnnotations;
using Microsoft.Maui.ApplicationModel;

namespace PelriTia.Views.Bookings
{
    public partial class EditBookingViewModel : BaseCreateBookingViewModel, IQueryAttributable
    {
        /// <summary>
        /// Hides the base class's command of the same name, so bindings on this view model run this
        /// class's ProceedCommandAsync.
        /// </summary>
        public new IAsyncRelayCommand QueryTripsCommand { get; }
        public IAsyncRelayCommand<BusStopDepartureBookingItemModel> SelectedDepartureCommand { get; }

        [ObservableProperty]
        EditBookingFormViewModel form = new EditBookingFormViewModel();

        [ObservableProperty]
        List<BusStopDepartureBookingItemModel> departures;

        private BookingViewModelBase Booking;

        public EditBookingViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            QueryTripsCommand = new AsyncRelayCommand(ProceedCommandAsync);
            SelectedDepartureCommand = new AsyncRelayCommand<BusStopDepartureBookingItemModel>(SelectedDepartureCommandAsync);
        }

        override internal async Task ProceedCommandAsync()
        {
            // Repeated taps while a search is running are ignored, and leave IsBusy to that search;
            // the finally block always resets IsBusy, including after a validation failure.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // A failed check throws ValidationException, which the first catch routes to
                // HandleValidationException instead of the generic error handler.
                Form.ValidateOrThrow();

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Clearing the list first removes the previous results from the bound view
                    // while the new query is in flight.
                    Departures = null;
                    // Only the outbound departures (Out) of the query result are shown.
                    Departures = (await bookingService.QueryTripsAsync(Form)).Out;
                });
            }
            catch (ValidationException e)
            {
                await HandleValidationException(e);
            }
            catch (Exception e)
            {
                await HandleException(e, "", ErrorResources.Error, false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SelectedDepartureCommandAsync(BusStopDepartureBookingItemModel model)
        {
            try
            {
                // A missing booking Id is sent as 0, and a null model sends a null departure Id.
                var result = await bookingService.EditBookingAsync(Booking.Id.GetValueOrDefault(), model?.Id);

                // When the service returns no message, the localized BookingUpdated text is shown
                // instead.
                Snackbar.Make(result.Message ?? AppResources.BookingUpdated, actionButtonText: "OK", duration: TimeSpan.FromSeconds(5), visualOptions: StyleService.SnackbarSuccess()).Show();

                // Reached only when the edit call succeeded; any exception keeps the user on this
                // page.
                await navigationService.GoBackAsync();

            }
            catch (Exception e)
            {
                await HandleException(e, "", ErrorResources.Error, false);
            }
        }

        internal override async Task OnAppearing()
        {
        }

        internal override async Task OnDisappearing()
        {
            await Task.CompletedTask;
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (query.ContainsKey("Booking"))
            {
                var booking = (BookingViewModelBase)query["Booking"];
                if(booking != null)
                {
                    Booking = booking;

                    this.Form.OriginAtcocode = booking.Pickup.Atcocode;
                    this.Form.DestinationAtcocode = booking.Dropoff.Atcocode;
                    this.Form.OutboundDate = booking.DateOfDravel;

                    // Passenger type Ids 1, 1 and 2 become two entries: Id 1 with Count 2 and Id 2
                    // with Count 1.
                    this.Form.Passengers = booking.PassengerDetails.GroupBy(x => x.PassengerTypeId)
                                                             .Select(x => new PassengerTypeEditViewModel() { Id = x.Key, Count = x.Count() })
                                                             .ToList();
                  
                }
            }
        }
    }
}
