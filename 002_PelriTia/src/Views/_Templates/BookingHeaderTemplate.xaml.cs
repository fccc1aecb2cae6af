/*
 * Turns a tap on a booking's activated e-ticket into a navigation request sent through the weak
 * reference messenger, so this view never navigates itself. The command takes the tapped booking,
 * uses its first ticket and sends its identifiers along with the booking.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Views.Bookings;

using static PelriTia.Resources.StringResources.AppResources;

namespace PelriTia.Views._Templates;

public partial class BookingHeaderTemplate : ContentView
{
    #region Properties

    public IAsyncRelayCommand<BookingViewModelBase> ActivatedETicketTapped_Command { get; }

    #endregion

    #region Constructor

    public BookingHeaderTemplate()
    {
        InitializeComponent();

        #region Commands

        // The command property is get-only, so it can be assigned only here.
        ActivatedETicketTapped_Command = new AsyncRelayCommand<BookingViewModelBase>(ActivatedETicketTapped_CommandAsync);

        #endregion
    }

    #endregion

    #region Methods

    //Methods
    async Task ActivatedETicketTapped_CommandAsync(BookingViewModelBase? booking)
    {
        if (booking is not null)
        {
            // A null or empty ticket list gives null, and then nothing is sent.
            var ticket = booking.Tickets?.FirstOrDefault();

            if (ticket is not null)
            {
                // Any receiver must read these exact keys; note that "TripId" carries the ticket's
                // ActivatedTicketId.
                WeakReferenceMessenger.Default.Send(new NavigationMessage("ETicket", new Dictionary<string, object>()
                {
                    { nameof(BookingTicketStandardResponseModel.Id), ticket.Id }
                    ,{ "TripId", ticket.ActivatedTicketId }
                    ,{ "Booking", booking }
                }, true));
            }
        }
    }

    #endregion
}
