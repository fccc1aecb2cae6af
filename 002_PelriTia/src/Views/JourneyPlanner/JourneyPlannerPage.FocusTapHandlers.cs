/*
 * Tapping the time or date area moves focus to the matching input control.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerPage : ContentPage
{
	public JourneyPlannerPage()
	{
		// Creates the Time and Date controls that the tap handlers focus.
		InitializeComponent();
	}

    private void Time_Tapped(object? sender, TappedEventArgs e)
    {
        Time.Focus();
    }

    private void Date_Tapped(object? sender, TappedEventArgs e)
    {
        Date.Focus();
    }
}
