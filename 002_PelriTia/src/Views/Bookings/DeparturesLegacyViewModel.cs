/*
 * Shows the bus departures for one leg of a legacy booking, outbound or return, and stores the one
 * the user picks on the shared booking service. Navigation passes a Direction query value, and
 * ApplyQueryAttributes then takes that leg's search results and submitted form from the booking
 * service, filters them, fills the header and clears any earlier pick for that leg.
 * OrderedDepartures sorts Departures again on every read, using SortBy, which SortByCommand
 * changes. Picking a departure requires login, ignores full departures, records the pick and then
 * moves to the return leg, ticket choice or confirmation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MibeNo;
using MemoryPack.Compression;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelriTia.Views.Bookings
{
    public partial class DeparturesLegacyViewModel : BaseCreateBookingViewModel, IQueryAttributable
    {
        [ObservableProperty] List<BookingSortItemViewModel> sortOptions;
        /// <summary>
        /// Setting Departures also raises a change notice for OrderedDepartures, so a bound list
        /// reads the sorted view again.
        /// </summary>
        [ObservableProperty][NotifyPropertyChangedFor("OrderedDepartures")] List<BusStopDepartureBookingItemModel> departures;
        [ObservableProperty] DirectionEnum direction = DirectionEnum.Outbound;
        [ObservableProperty] LegacyBookingFormViewModel form;
        [ObservableProperty] BookingSortOptionEntity sortBy = BookingSortOptionEntity.DepartureTime;

        [ObservableProperty] string from;
        [ObservableProperty] string to;
        [ObservableProperty] DateTime? travelDate;

        /// <summary>
        /// Returns null until departures are loaded. A known sort key yields a new sorted list,
        /// while any other key returns Departures itself in search order.
        /// </summary>
        public List<BusStopDepartureBookingItemModel> OrderedDepartures
        {
            get
            {
                if (Departures == null)
                {
                    return null;
                }

                return SortBy switch
                {
                    BookingSortOptionEntity.ArrivalTime => Departures.OrderBy(x => x.DropOff.Timings.ArrivalTime).ToList(),
                    BookingSortOptionEntity.DepartureTime => Departures.OrderBy(x => x.Pickup.Timings.DepartureTime).ToList(),
                    BookingSortOptionEntity.TripDuration => Departures.OrderBy(x => x.JourneyTime).ToList(),
                    BookingSortOptionEntity.Price => Departures.OrderBy(x => x.Fares.Total.Amount).ToList(),
                    _ => Departures,
                };
            }
        }

        public IAsyncRelayCommand<BusStopDepartureBookingItemModel> SelectedDepartureCommand { get; }
        public IAsyncRelayCommand<BookingSortOptionEntity> SortByCommand { get; }


        public DeparturesLegacyViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            SelectedDepartureCommand = new AsyncRelayCommand<BusStopDepartureBookingItemModel>(SelectedDepartureCommandAsync);
            SortByCommand = new AsyncRelayCommand<BookingSortOptionEntity>(SortByCommandAsync);

            // The available sort options come from the booking service config.
            SortOptions = bookingService.Config.Sort.Options.Select(x => new BookingSortItemViewModel(x)).ToList();
            // SortByCommandAsync contains no await, so this runs to completion here and marks the
            // default DepartureTime option as selected.
            _ = SortByCommandAsync(SortBy);
        }

        private async Task SortByCommandAsync(BookingSortOptionEntity entity)
        {
            SortBy = entity;
            // Only the option whose Key matches SortBy stays flagged as selected.
            SortOptions.ForEach(x => x.IsSelected = x.Key == SortBy);
            // The generated setter only notifies when the reference changes, so a copy of the list
            // is assigned to make the view pick up the changed IsSelected flags.
            SortOptions = [.. SortOptions];

            // SortBy carries no NotifyPropertyChangedFor, so the sorted view has to be signalled
            // here by hand.
            OnPropertyChanged("OrderedDepartures");
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Queries without a Direction key leave the page as it is. The value must be a
            // DirectionEnum, or the cast throws.
            if (query.ContainsKey("Direction"))
            {
                Direction = (DirectionEnum)query["Direction"];
                var departures = Direction == DirectionEnum.Inbound ? bookingService.SearchLegacyResults?.Return : bookingService.SearchLegacyResults?.Out;
                Form = Direction == DirectionEnum.Inbound ? bookingService.SubmittedLegacyReturnForm : bookingService.SubmittedLegacyForm;
                // When no outbound departure has been chosen, the current time acts as the arrival
                // bound for the return filter.
                Departures = FilterDepartureTimes(departures, Form, bookingService.OutboundDeparture?.DropOff.Timings.ArrivalTime ?? DateTime.Now);
                SetHeaderValues();
                ResetChosenDeparture();
            }
        }

        private List<BusStopDepartureBookingItemModel> FilterDepartureTimes(List<BusStopDepartureBookingItemModel> departures, LegacyBookingFormViewModel form, DateTime arrival)
        {
            var service = (ServiceItem)form.Service.Value;
            var now = DateTime.Now;
            // A null advance means the cutoff is now. With 3 hours at 22:00 the cutoff would be
            // 01:00 the next day. Because that date differs from today, the cutoff is cut back to
            // the next midnight, so every departure on the next day stays bookable. At 10:00 the
            // cutoff stays 13:00.
            var earliestBookableTime = now.AddHours(service.BookingOptions.HoursBeforeBookingAdvance.GetValueOrDefault());
            if (earliestBookableTime.Date != now.Date)
            {
                earliestBookableTime = earliestBookableTime.Date;
            }

            departures = departures.Where(x => x.Pickup.Timings.DepartureTime > earliestBookableTime).ToList();
            // The branch depends on the form's own Direction, not on the page's Direction
            // property.
            if (form.Direction == MibeNo.Direction.Inbound)
            {
                // A return trip must leave strictly after the outbound leg arrives.
                departures = departures.Where(x => x.Pickup.Timings.DepartureTime > arrival).ToList();
            }

            return departures;
        }

        private void SetHeaderValues()
        {
            if (Form != null)
            {
                From = Form.Origin.DisplayName;
                To = Form.Destination.DisplayName;
                TravelDate = Form.Date;

                // On the return leg the header is swapped so it reads from the destination back to
                // the origin.
                if (Direction == DirectionEnum.Inbound)
                {
                    var from = From;
                    From = To;
                    To = from;
                }
            }
        }

        /// <summary>
        /// Only the choice for the leg being shown is cleared. A choice already made for the other
        /// leg is kept.
        /// </summary>
        private void ResetChosenDeparture()
        {
            if (Direction == DirectionEnum.Outbound)
            {
                bookingService.OutboundDeparture = null;
            }
            if (Direction == DirectionEnum.Inbound)
            {
                bookingService.ReturnDeparture = null;
            }
        }

        private async Task SelectedDepartureCommandAsync(BusStopDepartureBookingItemModel model)
        {
            if (!authenticationService.IsLoggedIn)
            {
                await DisplayErrorMessage("Please Log in", "You must be logged in to book.", "Login", async () =>
                {
                    await Task.Delay(100);
                    await navigationService.AuthenticateCommand.ExecuteAsync(null);
                });
                return;
            }

            // A full departure is ignored without a message. A null IsFull counts as not full.
            if (model.BookingOptions.IsFull.GetValueOrDefault())
            {
                return;
            }

            if (Direction == DirectionEnum.Outbound)
            {
                bookingService.OutboundDeparture = model;
            }
            if (Direction == DirectionEnum.Inbound)
            {
                bookingService.ReturnDeparture = model;
            }

            await ProceedCommandAsync();
        }

        internal override async Task ProceedCommandAsync()
        {
            try
            {
                // After the outbound pick, if a return form was submitted, this page opens again
                // for the inbound leg. Otherwise the booking goes on according to the configured
                // flow.
                if (Direction == DirectionEnum.Outbound && bookingService.SubmittedLegacyReturnForm != null)
                {
                    await navigationService.GoToAsync("Bookings_CreateLegacyBooking_Departures_Return", new Dictionary<string, object>
                    {
                        { "Direction", DirectionEnum.Inbound },
                    }, true);
                }
                else
                {
                    if (bookingService.Config.Flow == FlowType.Ticket)
                    {
                        await navigationService.GoToAsync("Bookings_CreateLegacyBooking_ChooseTickets", new Dictionary<string, object>
                        {
                            { "Direction", DirectionEnum.Outbound },
                        }, true);
                    }
                    else
                    {
                        await navigationService.GoToAsync("Bookings_CreateLegacyBooking_ConfirmBooking", true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Navigation failures are reported through the base handler and do not escape the
                // command.
                HandleException(ex, string.Empty, ErrorResources.Error, false);
            }
        }

        /// <summary>
        /// Nothing is reloaded when the page appears. Its state is set only in
        /// ApplyQueryAttributes.
        /// </summary>
        internal override Task OnAppearing() => Task.CompletedTask;
        internal override Task OnDisappearing() => Task.CompletedTask;
    }
}
