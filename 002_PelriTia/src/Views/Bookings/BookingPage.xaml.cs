
namespace PelriTia.Views.Bookings;

public partial class BookingPage : ContentPage
{
    /// <summary>
    /// Receives the view model through its constructor; the page never creates one.
    /// </summary>
    public BookingPage(BookingViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the bindings it builds resolve against this view model.
        BindingContext = vm;
    }
}
