/*
 * Reads the ticket id, an optional trip id and an optional booking from the navigation query;
 * HasBooking and HasNoBooking track Booking for the view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.Tickets;

public partial class ETicketViewModel : BaseTicketViewModel
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasBooking), nameof(HasNoBooking))]
    BookingResponseModel booking;

    public bool HasBooking => Booking != null;
    public bool HasNoBooking => Booking == null;
    public ETicketViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {

    }
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing Id gives 0, and a present value must be a boxed int for the cast to work.
        TicketId = query.ContainsKey("Id") ? (int)query["Id"] : 0;
        // TripId stays null when the key is missing or its value is null.
        TripId = query.ContainsKey("TripId") && query["TripId"] != null ? (int)query["TripId"] : null;

        // A value of any other type becomes null through the as cast.
        Booking = query.ContainsKey("Booking") ? (query["Booking"] as BookingResponseModel) : null;
    }
}
