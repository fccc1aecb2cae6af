using PelriTia.Models;

namespace PelriTia.Views.Bookings;

public partial class MyBookingsPage : ContentPage
{
	public MyBookingsPage()
	{
		// Builds the layout in code; CurrentPage stays null until this runs.
		this.InitializeComponent();
	}
}
