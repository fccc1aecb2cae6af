using CommunityToolkit.Maui.Views;
using PelriTia.Models;

namespace PelriTia.Views._Controls;

public partial class BookingPassengersPopup : Popup<List<PassengerTypeEditViewModel>>
{
    public BookingPassengersPopup(BookingPassengersPopupViewModel vm)
    {
        InitializeComponent();
        // Items, Done and Close bind to this view model; the opener hands it the passengers.
        BindingContext = vm;
    }
}
