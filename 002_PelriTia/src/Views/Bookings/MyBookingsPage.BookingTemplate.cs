/*
 * Builds, in code, the card for each booking in the page's grouped list: a tappable border holding
 * a two-row grid of header and route summary, with a status view below it. The loader hands this
 * builder to the list, and the tap command comes from the page's binding context rather than from
 * the booking.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings
{
	public partial class MyBookingsPage
	{
		/// <summary>
		/// Binding source for the tap command; it is read as each card is built, so it must be set
		/// before the list creates cards.
		/// </summary>
		private MyBookingsPage CurrentPage;

		// The booking card, as the item template of the grouped list.
		private sealed class BookingTemplateLoader
		{
			internal MyBookingsPage root;

			internal object LoadDataTemplate() => root.LoadBookingTemplate();
		}

		private object LoadBookingTemplate()
		{
			var card = new Border
			{
				Padding = new Thickness(0)
			};

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedItemCommand", source: CurrentPage));
			// The command receives the booking's Id, taken from the card's own binding context.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
			card.GestureRecognizers.Add(tapGesture);

			var bookingGrid = new Grid
			{
				Margin = new Thickness(20)
			};

			// A DataTrigger matches one value, so each dimmed status gets its own trigger; a
			// Declined booking fades the grid to 0.3, while the status view outside the grid stays
			// opaque.
			void AddDimmedStatusTrigger(string status)
			{
				var trigger = new DataTrigger(typeof(Grid))
				{
					Binding = new Binding("Status"),
					Value = status
				};
				trigger.Setters.Add(new Setter
				{
					Property = VisualElement.OpacityProperty,
					Value = 0.3
				});
				bookingGrid.Triggers.Add(trigger);
			}

			AddDimmedStatusTrigger("Requested");
			AddDimmedStatusTrigger("Declined");
			AddDimmedStatusTrigger("Cancelled");
			AddDimmedStatusTrigger("Pending");

			bookingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			bookingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var header = new BookingHeaderTemplate
			{
				Margin = new Thickness(0, 0, 0, 20)
			};
			Grid.SetRow(header, 0);
			bookingGrid.Children.Add(header);

			// Input passes through the summary, so taps on the route reach the card's recognizer.
			var summary = new BookingSummary
			{
				InputTransparent = true
			};
			Grid.SetRow(summary, 1);
			summary.SetBinding(BookingSummary.DepartureTimeProperty, new Binding("Pickup.Time"));
			summary.SetBinding(BookingSummary.ArrivalTimeProperty, new Binding("Dropoff.Time"));
			summary.SetBinding(BookingSummary.OriginNameProperty, new Binding("Pickup.Name"));
			summary.SetBinding(BookingSummary.OriginLocalityProperty, new Binding("Pickup.LocalityIndicatorOrBearing"));
			summary.SetBinding(BookingSummary.DestinationNameProperty, new Binding("Dropoff.Name"));
			summary.SetBinding(BookingSummary.DestinationLocalityProperty, new Binding("Dropoff.LocalityIndicatorOrBearing"));
			bookingGrid.Children.Add(summary);

			var content = new StackLayout();
			content.Children.Add(bookingGrid);
			content.Children.Add(new BookingStatusTemplate());

			card.Content = content;
			return card;
		}
	}
}
