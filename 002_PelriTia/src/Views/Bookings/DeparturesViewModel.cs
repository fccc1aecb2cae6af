/*
 * View model for a booking screen that lists departures for one leg of a trip. Navigation query
 * attributes choose the outbound or return leg, load that leg's search results from the booking
 * service, fill the header and clear any earlier choice for that leg. The list is shown through
 * OrderedDepartures, a sorted view that is rebuilt when Departures changes or a sort option is
 * picked. Picking a departure requires login and a departure that is not full, stores it on the
 * shared booking service, then either opens the return leg screen or calls
 * AreAllDeparturesSelected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;

namespace PelriTia.Views.Bookings
{
    public partial class DeparturesViewModel : BaseCreateBookingViewModel, IQueryAttributable
    {
        #region Properties

        [ObservableProperty] List<BookingSortItemViewModel> sortOptions;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(OrderedDepartures))]
        List<BusStopDepartureBookingItemModel> departures;

        public List<BusStopDepartureBookingItemModel> OrderedDepartures
        {
            get
            {
                // Departures stays null until ApplyQueryAttributes loads a leg.
                if (Departures == null)
                    return null;

                // Each sort case returns a new list, and OrderBy is stable, so tied departures
                // keep their search order. The default case returns the underlying list itself.
                switch (SortBy)
                {
                    case BookingSortOptionEntity.ArrivalTime:
                        return Departures.OrderBy(x => x.DropOff.Timings.ArrivalTime).ToList();
                    case BookingSortOptionEntity.DepartureTime:
                        return Departures.OrderBy(x => x.Pickup.Timings.DepartureTime).ToList();
                    case BookingSortOptionEntity.TripDuration:
                        return Departures.OrderBy(x => x.JourneyTime).ToList();
                    case BookingSortOptionEntity.Price:
                        return Departures.OrderBy(x => x.Fares.Total.Amount).ToList();

                    default:
                        return Departures;
                }
            }
        }

        [ObservableProperty] DirectionEnum direction;

        [ObservableProperty] QueryTimesFormViewModel form;

        [ObservableProperty] BookingSortOptionEntity sortBy;

        [ObservableProperty] string from;

        [ObservableProperty] string to;

        [ObservableProperty] DateTime? travelDate;

        #endregion

        #region Commands

        public IAsyncRelayCommand<BusStopDepartureBookingItemModel> SelectedDepartureCommand { get; }

        public IAsyncRelayCommand<BookingSortOptionEntity> SortByCommand { get; }

        #endregion
        public DeparturesViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            direction = DirectionEnum.Outbound;
            // Setting the backing fields raises no change notification. The constructor's own
            // SortByCommandAsync call then marks the matching option.
            sortBy = BookingSortOptionEntity.DepartureTime;

            SelectedDepartureCommand = new AsyncRelayCommand<BusStopDepartureBookingItemModel>(SelectedDepartureCommandAsync);
            SortByCommand = new AsyncRelayCommand<BookingSortOptionEntity>(SortByCommandAsync);


            // The null-conditional covers only a missing Config. Sort and Options are read as
            // present.
            SortOptions = bookingService.Config?.Sort.Options.Select(x => new BookingSortItemViewModel(x)).ToList();
            // This is a direct call rather than a command run. It contains no await, so it
            // finishes before the constructor returns.
            SortByCommandAsync(SortBy);
        }

        async Task SortByCommandAsync(BookingSortOptionEntity entity)
        {
            SortBy = entity;
            SortOptions?.ForEach(x => x.IsSelected = x.Key == SortBy);
            // Assigning a copied list gives SortOptions a new reference, so the generated setter
            // raises a change and bound views redraw with the updated IsSelected flags.
            SortOptions = SortOptions?.ToList();
            // OrderedDepartures has no backing field, so its change must be raised by hand.
            OnPropertyChanged(nameof(OrderedDepartures));
        }

        #region Methods

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Nothing happens unless a Direction key is present, and its value is cast straight to
            // DirectionEnum.
            if (query.ContainsKey("Direction"))
            {
                Direction = (DirectionEnum)query["Direction"];

                Departures = Direction == DirectionEnum.Inbound ? bookingService.SearchResults.Return : bookingService.SearchResults.Out;

                // Return options are kept only if they depart strictly after the chosen outbound
                // arrival. For an outbound arrival at 10:30, a 10:45 return stays and a 10:30
                // return is dropped.
                if (Direction == DirectionEnum.Inbound)
                    Departures = Departures.Where(x => x.Pickup.Timings.DepartureTime > bookingService.OutboundDeparture.DropOff.Timings.ArrivalTime).ToList();

                Form = bookingService.SubmittedForm;

                // Header
                SetHeaderValues();

                // Clears only this leg's stored choice, so coming back to the screen starts with
                // nothing selected.
                ResetChosenDeparture();
            }
        }

        void SetHeaderValues()
        {
            if (Form is not null)
            {
                From = Form.OriginZone.DisplayName;
                To = Form.DestinationZone.DisplayName;
                TravelDate = Form.OutboundDate;

                if (Direction == DirectionEnum.Inbound)
                {
                    (From, To) = (To, From);
                    TravelDate = Form.ReturnDate;
                }
            }
        }

        void ResetChosenDeparture()
        {
            if (Direction == DirectionEnum.Outbound)
                bookingService.OutboundDeparture = null;
            if (Direction == DirectionEnum.Inbound)
                bookingService.ReturnDeparture = null;
        }

        async Task SelectedDepartureCommandAsync(BusStopDepartureBookingItemModel model)
        {
            if (authenticationService.IsLoggedIn is false)
            {
                await DisplayErrorMessage("Please Log in", "You must be logged in to book.", "Login", async () =>
                {
                    await Task.Delay(100);
                    await navigationService.AuthenticateCommand.ExecuteAsync(null);
                });
                return;
            }

            // A null IsFull counts as not full. Full departures are ignored without a message.
            if (model.BookingOptions.IsFull ?? false)
            {
                return;
            }

            if (Direction == DirectionEnum.Outbound)
                bookingService.OutboundDeparture = model;
            if (Direction == DirectionEnum.Inbound)
                bookingService.ReturnDeparture = model;

            await ProceedCommandAsync();
        }

        internal override async Task ProceedCommandAsync()
        {
            try
            {
                // Only the outbound leg of a return trip opens a second departures screen with
                // Direction set to Inbound, which then filters the return list.
                if (Direction == DirectionEnum.Outbound && bookingService.SubmittedForm.IsReturn)
                {
                    await navigationService.GoToAsync("Bookings_CreateBooking_Departures_Return", new Dictionary<string, object>(){
                        {"Direction", DirectionEnum.Inbound}
                        });
                }
                else
                {
                    await AreAllDeparturesSelected();
                }
            }
            catch (Exception ex)
            {
                // Failures from navigation or AreAllDeparturesSelected go to HandleException
                // instead of reaching the command.
                HandleException(ex);
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Loading happens in ApplyQueryAttributes, so appearing does no work.
        /// </summary>
        internal override Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        internal override Task OnDisappearing()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
