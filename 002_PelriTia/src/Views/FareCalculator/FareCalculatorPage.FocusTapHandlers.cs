/*
 * Builds the fare calculator page and moves focus to the outbound or return date control when
 * tapped.
 */
namespace PelriTia.Views.FareCalculator;

public partial class FareCalculatorPage : ContentPage
{
    public FareCalculatorPage()
    {
        // Must run first so the date controls the tap handlers use exist.
        InitializeComponent();
    }

    private async void OutboundDate_Tapped(object? sender, TappedEventArgs e)
    {
        OutboundDate.Focus();
        await Task.Delay(100);
    }

    private async void ReturnDate_Tapped(object? sender, TappedEventArgs e)
    {
        ReturnDate.Focus();
        await Task.Delay(100);
    }
}
