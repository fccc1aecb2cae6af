/*
 * Builds a booking cart summary page entirely in code and ties it to a CartSummaryViewModel. The
 * layout is built first, and setting BindingContext afterwards resolves every binding path. Page
 * Appearing and Disappearing events are forwarded to view-model commands. Pricing subsections get
 * their own binding contexts, so their inner paths are relative to those pricing objects.
 * HasPaymentOptions switches between a promo-code and confirm view and a pair of payment buttons.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using PelriTia.Views.Bookings;

namespace PelriTia.Views.Bookings;

public class CartSummaryPage : ContentPage
{
	public CartSummaryPage()
	{
		BuildLayout();
		BindingContext = new CartSummaryViewModel();
	}

	private void BuildLayout()
	{
		// Behaviors do not inherit the page's binding context, so each one is given a binding to
		// the page's BindingContext before its command path can resolve.
		Behaviors.Add(CreatePageEventBehavior("Appearing", nameof(CartSummaryViewModel.OnAppearingCommand)));
		Behaviors.Add(CreatePageEventBehavior("Disappearing", nameof(CartSummaryViewModel.OnDisappearingCommand)));

		var outboundSection = CreateJourneySection();
		// Binding this section's context to Pricing.Outbound makes its inner "Name" and "Items"
		// paths resolve against the outbound journey.
		outboundSection.SetBinding(BindingContextProperty, "Pricing.Outbound");

		var inboundSection = CreateJourneySection();
		inboundSection.SetBinding(BindingContextProperty, "Pricing.Inbound");
		var inboundWrapper = new ContentView { Content = inboundSection };
		// The visibility binding sits on a wrapper, because on the section itself
		// "Pricing.Inbound" would resolve relative to the inbound object. When Inbound is null,
		// the wrapper is hidden.
		inboundWrapper.SetBinding(IsVisibleProperty, new Binding("Pricing.Inbound", converter: new IsNotNullConverter()));

		var extraItems = new VerticalStackLayout { Spacing = 4 };
		BindableLayout.SetItemTemplate(extraItems, CreateTextTemplate());
		extraItems.SetBinding(BindableLayout.ItemsSourceProperty, "Pricing.Items");
		var extraItemsWrapper = new ContentView { Content = extraItems };
		// Hidden when Pricing.Items is null or has no entries.
		extraItemsWrapper.SetBinding(IsVisibleProperty, new Binding("Pricing.Items", converter: new IsListNotNullOrEmptyConverter()));

		var promoEntry = new Entry { Placeholder = "Promo code" };
		promoEntry.SetBinding(Entry.TextProperty, new Binding(nameof(CartSummaryViewModel.PromoCodeStr), BindingMode.TwoWay));
		var promoSection = new ContentView { Content = promoEntry };
		// Shown only while HasPaymentOptions is false, the inverse of the payment buttons'
		// visibility.
		promoSection.SetBinding(IsVisibleProperty, new Binding(nameof(CartSummaryViewModel.HasPaymentOptions), converter: new InvertedBoolConverter()));

		var discountItems = new VerticalStackLayout { Spacing = 4 };
		BindableLayout.SetItemTemplate(discountItems, CreateTextTemplate());
		discountItems.SetBinding(BindableLayout.ItemsSourceProperty, "Items");
		var discountSection = new ContentView { Content = discountItems };
		discountSection.SetBinding(BindingContextProperty, "Pricing.Discount");
		// "Items.Count" resolves against Pricing.Discount. A count of 0 hides the section, and a
		// count of 3 shows it.
		discountSection.SetBinding(IsVisibleProperty, new Binding("Items.Count", converter: new IntToBoolConverter()));

		var totalLabel = new Label { FontAttributes = FontAttributes.Bold };
		totalLabel.SetBinding(Label.TextProperty, "Pricing.Total.DisplayTotal");

		var confirmButton = new Button { Text = "Confirm booking" };
		confirmButton.SetBinding(Button.CommandProperty, nameof(CartSummaryViewModel.ConfirmBookingCommand));
		confirmButton.SetBinding(IsVisibleProperty, new Binding(nameof(CartSummaryViewModel.HasPaymentOptions), converter: new InvertedBoolConverter()));

		var walletButton = new Button { Text = "Pay with wallet" };
		walletButton.SetBinding(Button.CommandProperty, nameof(CartSummaryViewModel.PayWithWalletCommand));

		var cardButton = new Button { Text = "Pay with card" };
		cardButton.SetBinding(Button.CommandProperty, nameof(CartSummaryViewModel.PayWithCardCommand));

		var paymentOptions = new VerticalStackLayout { Spacing = 8, Children = { walletButton, cardButton } };
		// Visible only when HasPaymentOptions is true, so exactly one of these two groups shows:
		// the promo entry with the confirm button, or the wallet and card buttons.
		paymentOptions.SetBinding(IsVisibleProperty, nameof(CartSummaryViewModel.HasPaymentOptions));

		var layout = new VerticalStackLayout
		{
			Padding = 16,
			Spacing = 12,
			Children =
			{
				outboundSection,
				inboundWrapper,
				extraItemsWrapper,
				promoSection,
				discountSection,
				totalLabel,
				confirmButton,
				paymentOptions
			}
		};
		// Binds the layout's context to the page's own BindingContext.
		layout.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));

		Content = new ScrollView { Content = layout };
	}

	private EventToCommandBehavior CreatePageEventBehavior(string eventName, string commandPath)
	{
		var behavior = new EventToCommandBehavior { EventName = eventName };
		behavior.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
		behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
		return behavior;
	}

	/// <summary>
	/// Expects a context with Name and Items, and returns a bold heading above one label per item.
	/// </summary>
	private static View CreateJourneySection()
	{
		var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
		nameLabel.SetBinding(Label.TextProperty, "Name");

		var items = new VerticalStackLayout { Spacing = 4 };
		BindableLayout.SetItemTemplate(items, CreateTextTemplate());
		items.SetBinding(BindableLayout.ItemsSourceProperty, "Items");

		return new VerticalStackLayout { Spacing = 4, Children = { nameLabel, items } };
	}

	private static DataTemplate CreateTextTemplate()
	{
		return new DataTemplate(() =>
		{
			var label = new Label();
			// The "." path binds to the item itself, so each item is shown as its string form.
			label.SetBinding(Label.TextProperty, ".");
			return label;
		});
	}
}
