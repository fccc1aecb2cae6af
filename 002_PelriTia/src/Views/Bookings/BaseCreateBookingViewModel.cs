/*
 * Base for the booking-creation steps. It pulls the booking service from the service provider,
 * exposes that service's shared countdown, and binds a proceed command to each subclass's own
 * async step. It starts a booking session, then routes to the passengers page or to the outbound
 * trip add-ons page, depending on whether any leg has fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Models;
using PelriTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelriTia.Views.Bookings
{
    public abstract partial class BaseCreateBookingViewModel : BaseViewModel
    {
        public IBookingService bookingService;
        [ObservableProperty]
        CountdownViewModel countdown;
        internal abstract Task ProceedCommandAsync();

        public IAsyncRelayCommand ProceedCommand { get; }

        public BaseCreateBookingViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            bookingService = serviceProvider.GetRequiredService<IBookingService>();
            // The command wraps the abstract ProceedCommandAsync, so the subclass override runs
            // whenever the command executes.
            ProceedCommand = new AsyncRelayCommand(ProceedCommandAsync);
            Countdown = bookingService.Countdown;
        }

        public async Task AreAllDeparturesSelected()
        {
            await bookingService.BookingSessionStartAsync();
            // Passengers is chosen only when outbound legs have no fields and inbound is null or
            // also has none. For example, a single outbound field sends the user to add-ons.
            if (bookingService.Cart.Booking.Outbound.Legs.SelectMany(x => x.Fields).Count() <= 0 && (bookingService.Cart.Booking.Inbound == null || bookingService.Cart.Booking.Inbound.Legs.SelectMany(x => x.Fields).Count() <= 0))
            {
                await navigationService.GoToAsync("Bookings_CreateBooking_CartPassengers", true);
            }
            else
            {
                // Add-ons always start with the Outbound direction, passed as a navigation
                // parameter.
                await navigationService.GoToAsync("Bookings_CreateBooking_CartTripAddOns",
                    new Dictionary<string, object>()
                    {
                        { "Direction", DirectionEnum.Outbound }
                    }, true);
            }
        }
    }
}
