/*
 * Code-behind for a reusable content view; construction only loads its XAML-declared layout.
 */
using PelriTia.Views.Bookings;

namespace PelriTia.Views._Templates;

public partial class BookingStatusTemplate : ContentView
{
    public BookingStatusTemplate()
    {
        InitializeComponent();
    }
}
