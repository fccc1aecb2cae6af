using PelriTia.Models;

namespace PelriTia.Views.Bookings;

public partial class MyBookingsPage : ContentPage
{
	public MyBookingsPage()
	{
		// Builds the XAML layout; named elements stay null until this runs.
		this.InitializeComponent();
	}
}
