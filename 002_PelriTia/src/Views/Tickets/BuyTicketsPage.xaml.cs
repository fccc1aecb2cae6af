
/*
 * Builds the page, binds it to the given view model, and slides any swiped view downward.
 */
namespace PelriTia.Views.Tickets;

public partial class BuyTicketsPage : ContentPage
{
	public BuyTicketsPage(BuyTicketsViewModel vm)
	{
		InitializeComponent();

		BindingContext = vm;
	}

	private void SwipedAway(object sender, SwipedEventArgs e)
	{
		MainThread.BeginInvokeOnMainThread(async () =>
		{
			// Moves the view 300 units down over 1000 ms, easing out.
			await ((View)sender).TranslateTo(0, 300, 1000, Easing.CubicOut);
		});
	}
}
