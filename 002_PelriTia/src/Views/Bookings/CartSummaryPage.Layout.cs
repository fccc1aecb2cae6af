/*
 * Builds the cart summary page in code. Its sections bind to paths under the page's
 * BindingContext, and HasPaymentOptions switches between the promo code with the confirm button
 * and the payment buttons. Both template loaders produce rows through PriceRow.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Controls;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings;

public partial class CartSummaryPage : ContentPage
{
	private CartSummaryPage CurrentPage;

	/// <summary>
	/// The attribute tells the compiler that CurrentPage is non-null once this method returns,
	/// because it is assigned this.
	/// </summary>
	[MemberNotNull(nameof(CurrentPage))]
	private void InitializeComponent()
	{
		static object AppResource(string key) => Application.Current!.Resources[key];

		CurrentPage = this;

		var itemTemplate = new DataTemplate(new ItemTemplateLoader { root = this }.LoadDataTemplate);
		Resources = new ResourceDictionary { { "ItemTemplate", itemTemplate } };

		Title = "";

		var countdown = new CountdownTemplate();
		countdown.SetValue(CountdownTemplate.TitleProperty, "Summary");
		countdown.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
		Shell.SetTitleView(this, countdown);

		var appearingBehavior = new EventToCommandBehavior();
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
		appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
		appearingBehavior.EventName = "Appearing";
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior();
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
		disappearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
		disappearingBehavior.EventName = "Disappearing";
		Behaviors.Add(disappearingBehavior);

		var mainStack = new VerticalStackLayout
		{
			Margin = new Thickness(20),
			Spacing = 20
		};

		mainStack.Children.Add(new Label
		{
			Text = "Order Summary",
			StyleClass = new List<string> { "Heading2" }
		});

		mainStack.Children.Add(new Label
		{
			Text = "Items",
			StyleClass = new List<string> { "Muted", "Medium" }
		});

		mainStack.Children.Add(new BoxView
		{
			BackgroundColor = (Color)AppResource("ColorSeperator"),
			HeightRequest = 1
		});

		// Outbound journey
		var outboundSection = new VerticalStackLayout();
		outboundSection.SetBinding(BindingContextProperty, new Binding("Pricing.Outbound"));
		var outboundInner = new VerticalStackLayout();
		var outboundName = new Label { StyleClass = new List<string> { "ListTitle" } };
		outboundName.SetBinding(Label.TextProperty, new Binding("Name"));
		outboundInner.Children.Add(outboundName);
		var outboundItems = new VerticalStackLayout();
		outboundItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Items"));
		BindableLayout.SetItemTemplate(outboundItems, itemTemplate);
		outboundInner.Children.Add(outboundItems);
		outboundSection.Children.Add(outboundInner);
		mainStack.Children.Add(outboundSection);

		// Inbound journey
		var inboundSection = new VerticalStackLayout();
		inboundSection.SetBinding(BindingContextProperty, new Binding("Pricing.Inbound"));
		inboundSection.SetBinding(IsVisibleProperty, new Binding("Pricing.Inbound", converter: (IValueConverter)AppResource("IsNotNullObjectConverter")));
		var inboundInner = new VerticalStackLayout();
		var inboundName = new Label { StyleClass = new List<string> { "ListTitle" } };
		inboundName.SetBinding(Label.TextProperty, new Binding("Name"));
		inboundInner.Children.Add(inboundName);
		var inboundItems = new VerticalStackLayout();
		inboundItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Items"));
		BindableLayout.SetItemTemplate(inboundItems, itemTemplate);
		inboundInner.Children.Add(inboundItems);
		inboundSection.Children.Add(inboundInner);
		mainStack.Children.Add(inboundSection);

		// Other items
		var otherItems = new VerticalStackLayout();
		otherItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Pricing.Items"));
		BindableLayout.SetItemTemplate(otherItems, itemTemplate);
		otherItems.SetBinding(IsVisibleProperty, new Binding("Pricing.Items", converter: (IValueConverter)AppResource("NotEmptyListToBoolConverter")));
		mainStack.Children.Add(otherItems);

		mainStack.Children.Add(new BoxView
		{
			BackgroundColor = (Color)AppResource("ColorSeperator"),
			HeightRequest = 1
		});

		var promoCode = new PromoCode();
		promoCode.SetBinding(PromoCode.CodeProperty, new Binding("PromoCodeStr"));
		promoCode.SetBinding(IsVisibleProperty, new Binding("HasPaymentOptions", converter: (IValueConverter)AppResource("BoolInverseConverter")));
		mainStack.Children.Add(promoCode);

		// Discounts
		var discountSection = new VerticalStackLayout();
		discountSection.SetBinding(BindingContextProperty, new Binding("Pricing.Discount"));
		var noDiscountTrigger = new DataTrigger(typeof(VerticalStackLayout))
		{
			Binding = new Binding("Items.Count"),
			Value = "0"
		};
		noDiscountTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
		discountSection.Triggers.Add(noDiscountTrigger);
		var discountInner = new VerticalStackLayout { Spacing = 10 };
		discountInner.Children.Add(new Label
		{
			Text = "Discount",
			StyleClass = new List<string> { "ListTitle" }
		});
		var discountItems = new VerticalStackLayout();
		discountItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Items"));
		var discountTemplate = new DataTemplate(new DiscountTemplateLoader { root = this }.LoadDataTemplate);
		BindableLayout.SetItemTemplate(discountItems, discountTemplate);
		discountInner.Children.Add(discountItems);
		discountSection.Children.Add(discountInner);
		mainStack.Children.Add(discountSection);

		mainStack.Children.Add(new BoxView
		{
			BackgroundColor = (Color)AppResource("ColorSeperator"),
			HeightRequest = 1
		});

		// Total
		var totalGrid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			}
		};
		var totalCaption = new Label
		{
			Text = "Total",
			StyleClass = new List<string> { "Medium" },
			FontSize = 20,
			HorizontalOptions = LayoutOptions.StartAndExpand
		};
		Grid.SetColumn(totalCaption, 0);
		totalGrid.Children.Add(totalCaption);
		var totalValue = new Label();
		Grid.SetColumn(totalValue, 1);
		totalValue.SetBinding(Label.TextProperty, new Binding("Pricing.Total.DisplayTotal"));
		totalValue.StyleClass = new List<string> { "Bold" };
		totalValue.FontSize = 20;
		totalValue.HorizontalOptions = LayoutOptions.End;
		totalGrid.Children.Add(totalValue);
		mainStack.Children.Add(totalGrid);

		var confirmButton = new Button
		{
			Text = AppResources.BookingConfirm,
			StyleClass = new List<string> { "Success" }
		};
		confirmButton.SetBinding(Button.CommandProperty, new Binding("ConfirmBookingCommand"));
		confirmButton.SetBinding(IsVisibleProperty, new Binding("HasPaymentOptions", converter: (IValueConverter)AppResource("BoolInverseConverter")));
		mainStack.Children.Add(confirmButton);

		// Payment options
		var paymentStack = new VerticalStackLayout
		{
			Spacing = 20,
			VerticalOptions = LayoutOptions.EndAndExpand
		};
		paymentStack.SetBinding(IsVisibleProperty, new Binding("HasPaymentOptions"));

		var walletButton = new Button();
		walletButton.SetBinding(Button.ImageSourceProperty, new Binding(".", converter: (IValueConverter)AppResource("FontAwesomeConverter"), converterParameter: "White", source: "fab, google"));
		walletButton.Text = "PAY WITH GOOGLE PAY";
		walletButton.BackgroundColor = Colors.Black;
		walletButton.TextColor = Colors.White;
		walletButton.SetBinding(Button.CommandProperty, new Binding("PayWithWalletCommand"));
		walletButton.IsVisible = DeviceInfo.Platform == DevicePlatform.Android;
		paymentStack.Children.Add(walletButton);

		var cardButton = new Button();
		cardButton.SetBinding(Button.CommandProperty, new Binding("PayWithCardCommand"));
		cardButton.Text = DeviceInfo.Platform == DevicePlatform.iOS
			? "PAY"
			: DeviceInfo.Platform == DevicePlatform.Android ? "PAY WITH CARD" : null;
		paymentStack.Children.Add(cardButton);

		mainStack.Children.Add(paymentStack);

		var scrollView = new ScrollView { Content = mainStack };
		var rootGrid = new Grid();
		rootGrid.Children.Add(scrollView);
		Content = rootGrid;
	}

	// Price rows of the summary: a pricing item, and a discount with the code that gave it.
	private sealed class ItemTemplateLoader
	{
		internal CartSummaryPage root;

		/// <summary>
		/// Name "Adult" with Quantity 2 shows as "Adult x 2".
		/// </summary>
		internal object LoadDataTemplate() => PriceRow(
			new MultiBinding { Bindings = { new Binding("Name"), new Binding("Quantity") }, StringFormat = "{0} x {1}" },
			new Binding("Total.DisplayTotal"));
	}

	private sealed class DiscountTemplateLoader
	{
		internal CartSummaryPage root;

		/// <summary>
		/// The "- {0}" format turns a DisplayTotal of "5.00" into "- 5.00".
		/// </summary>
		internal object LoadDataTemplate() => PriceRow(new Binding("CodeApplied"), new Binding("Total.DisplayTotal", stringFormat: "- {0}"));
	}

	/// <summary>
	/// The star column takes the remaining width and the auto column fits the price text.
	/// </summary>
	private static Grid PriceRow(BindingBase name, BindingBase price)
	{
		var row = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			}
		};
		var nameLabel = new Label();
		nameLabel.SetBinding(Label.TextProperty, name);
		row.Children.Add(nameLabel);
		var priceLabel = new Label { HorizontalOptions = LayoutOptions.End };
		Grid.SetColumn(priceLabel, 1);
		priceLabel.SetBinding(Label.TextProperty, price);
		row.Children.Add(priceLabel);
		return row;
	}
}
