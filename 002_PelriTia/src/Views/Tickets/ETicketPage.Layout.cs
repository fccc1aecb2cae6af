/*
 * Builds the e-ticket page's view tree in code: a pull-to-refresh scroll of bordered cards for
 * ticket, passenger, booking and terms, shown or hidden by bindings against the page's binding
 * context. Shared helpers create styled labels and look up application resources.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Tickets;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ETicketPage : ContentPage
{
	/// <summary>
	/// Behaviors take their BindingContext from this page through this field, so their commands
	/// resolve against the same view model.
	/// </summary>
	private ETicketPage CurrentPage;

	public ETicketPage()
	{
		InitializeComponent();
	}

	private static object GetResource(string key)
	{
		// Indexing throws if the key is absent, so every resource used here must be registered in
		// the application before the page is built.
		return Application.Current.Resources[key];
	}

	private static Label TextLabel(string text, params string[] styleClasses)
	{
		return new Label { Text = text, StyleClass = new List<string>(styleClasses) };
	}

	private static Label BoundLabel(Binding binding, params string[] styleClasses)
	{
		var label = new Label { StyleClass = new List<string>(styleClasses) };
		label.SetBinding(Label.TextProperty, binding);
		return label;
	}

	private static Border CardBorder()
	{
		var border = new Border { Padding = new Thickness(20), StrokeThickness = 1 };
		border.SetValue(Border.StrokeProperty, GetResource("ColorSeperator"));
		return border;
	}

	/// <summary>
	/// CurrentPage is assigned first because the behavior bindings below use it as their source.
	/// </summary>
	private void InitializeComponent()
	{
		CurrentPage = this;

		Resources = new ResourceDictionary();
		var boldStyle = new Style(typeof(Label)) { Class = "Bold" };
		boldStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "FontForceStandardBold" });
		Resources.Add(boldStyle);

		Title = "E Ticket";
		SetValue(BackgroundColorProperty, GetResource("ColorWhite"));

		var termsItem = new ToolbarItem { Text = AppResources.TermsApply };
		termsItem.SetBinding(MenuItem.IsEnabledProperty, new Binding("Ticket.Details.Terms", converter: (IValueConverter)GetResource("NullToBoolConverter")));
		termsItem.SetBinding(MenuItem.IconImageSourceProperty, new Binding(".", converter: (IValueConverter)GetResource("FontAwesomeConverter"), converterParameter: "White", source: "fas, info-circle"));
		termsItem.SetBinding(MenuItem.CommandProperty, new Binding("ShowTermsCommand"));
		ToolbarItems.Add(termsItem);

		var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
		appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: CurrentPage));
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
		disappearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: CurrentPage));
		Behaviors.Add(disappearingBehavior);

		var refreshView = new RefreshView();
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
		refreshView.SetValue(RefreshView.RefreshColorProperty, GetResource("ColorPrimary"));
		refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetCommand"));

		var mainStack = new VerticalStackLayout { Spacing = 5 };

		// Ticket card
		var ticketBorder = CardBorder();
		var ticketStack = new VerticalStackLayout { Spacing = 20 };
		ticketStack.Children.Add(new Image
		{
			Source = ImageSource.FromFile("logo_ticket"),
			Aspect = Aspect.AspectFit,
			Margin = new Thickness(20, 0),
			WidthRequest = 250
		});

		var nameStack = new VerticalStackLayout();
		nameStack.SetBinding(IsVisibleProperty, new Binding("HasNoBooking"));
		nameStack.Children.Add(TextLabel(AppResources.Ticket, "ETicketTitle"));
		nameStack.Children.Add(BoundLabel(new Binding("Ticket.Details.Name"), "EticketText"));
		ticketStack.Children.Add(nameStack);

		var fareStack = new VerticalStackLayout();
		fareStack.Children.Add(TextLabel(AppResources.Fare, "ETicketTitle"));
		fareStack.Children.Add(BoundLabel(new Binding("Ticket.Details.Fare"), "EticketText"));
		ticketStack.Children.Add(fareStack);

		var priceStack = new VerticalStackLayout();
		priceStack.Children.Add(TextLabel(AppResources.Price, "ETicketTitle"));
		priceStack.Children.Add(BoundLabel(new Binding("Ticket.Details.Price"), "EticketText"));
		ticketStack.Children.Add(priceStack);

		var datesStack = new VerticalStackLayout();
		datesStack.SetBinding(IsVisibleProperty, new Binding("HasNoBooking"));
		var activeStack = new VerticalStackLayout();
		activeStack.Children.Add(TextLabel(AppResources.ActiveOn, "ETicketTitle"));
		activeStack.Children.Add(BoundLabel(new Binding("Ticket.ActivatedDate", stringFormat: AppResources.DateTimeFormat), "EticketText"));
		datesStack.Children.Add(activeStack);
		var expiresStack = new VerticalStackLayout();
		expiresStack.Children.Add(TextLabel(AppResources.Expires, "ETicketTitle"));
		expiresStack.Children.Add(BoundLabel(new Binding("Ticket.ExpiryDate", stringFormat: AppResources.DateTimeFormat), "EticketText"));
		datesStack.Children.Add(expiresStack);
		ticketStack.Children.Add(datesStack);

		var codeStack = new VerticalStackLayout { Spacing = 0 };
		var codeBorder = new Border();
		var showQrTap = new TapGestureRecognizer();
		showQrTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowQRCommand"));
		codeBorder.GestureRecognizers.Add(showQrTap);
		var codeImage = new Image { WidthRequest = 200 };
		codeImage.SetBinding(Image.SourceProperty, new Binding("Ticket.Barcode.Base64", converter: (IValueConverter)GetResource("Base64ImageSourceConverter")));
		codeBorder.Content = codeImage;
		codeStack.Children.Add(codeBorder);
		codeStack.Children.Add(BoundLabel(new Binding("Ticket.UniqueCode"), "Center", "Small", "ExtraMuted"));
		ticketStack.Children.Add(codeStack);

		ticketStack.Children.Add(TextLabel(AppResources.ETicketShowToDriver, "Center", "Small"));
		ticketBorder.Content = ticketStack;
		mainStack.Children.Add(ticketBorder);

		// Passenger card
		var passengerBorder = CardBorder();
		passengerBorder.SetBinding(IsVisibleProperty, new Binding("HasNoBooking"));
		var passengerStack = new VerticalStackLayout { Spacing = 20 };
		var passengerNameStack = new VerticalStackLayout();
		passengerNameStack.Children.Add(TextLabel(AppResources.Passenger, "ETicketTitle"));
		passengerNameStack.Children.Add(BoundLabel(new Binding("Ticket.User.FullName"), "EticketText"));
		passengerStack.Children.Add(passengerNameStack);
		var passengerImage = new Image();
		passengerImage.SetBinding(Image.SourceProperty, new Binding("Ticket.User.Image.Base64", converter: (IValueConverter)GetResource("Base64ImageSourceConverter")));
		passengerStack.Children.Add(passengerImage);
		passengerBorder.Content = passengerStack;
		mainStack.Children.Add(passengerBorder);

		// Booking card
		var bookingBorder = CardBorder();
		bookingBorder.SetBinding(IsVisibleProperty, new Binding("HasBooking"));
		var bookingStack = new VerticalStackLayout { Spacing = 20 };

		var summaryGrid = new Grid();
		var summaryTitle = TextLabel(AppResources.BookingSummaryTitle, "ETicketTitle");
		summaryTitle.HorizontalOptions = LayoutOptions.Start;
		Grid.SetColumn(summaryTitle, 0);
		summaryGrid.Children.Add(summaryTitle);
		var referenceLabel = BoundLabel(new Binding("Booking.Id", stringFormat: AppResources.ReferenceNumberStringFormat), "Small", "Bold");
		referenceLabel.HorizontalOptions = LayoutOptions.End;
		Grid.SetColumn(referenceLabel, 1);
		summaryGrid.Children.Add(referenceLabel);
		bookingStack.Children.Add(summaryGrid);

		var pickupStack = new VerticalStackLayout();
		pickupStack.Children.Add(TextLabel(AppResources.Pickup, "ETicketTitle"));
		var serviceStack = new HorizontalStackLayout { Spacing = 5 };
		serviceStack.Children.Add(TextLabel(AppResources.Service, "EticketText", "Bold"));
		serviceStack.Children.Add(BoundLabel(new Binding("Booking.Service.LineName"), "EticketText"));
		pickupStack.Children.Add(serviceStack);
		var pickupStopGrid = new Grid
		{
			ColumnSpacing = 5,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)
			}
		};
		var pickupStopLabel = TextLabel(AppResources.Stop, "EticketText", "Bold");
		Grid.SetColumn(pickupStopLabel, 0);
		pickupStopGrid.Children.Add(pickupStopLabel);
		var pickupNameStack = new VerticalStackLayout();
		Grid.SetColumn(pickupNameStack, 1);
		pickupNameStack.Children.Add(BoundLabel(new Binding("Booking.Pickup.Name"), "EticketText", "Medium"));
		pickupNameStack.Children.Add(BoundLabel(new Binding("Booking.Pickup.LocalityIndicatorOrBearing"), "EticketText", "Muted"));
		pickupStopGrid.Children.Add(pickupNameStack);
		pickupStack.Children.Add(pickupStopGrid);
		pickupStack.Children.Add(new HorizontalStackLayout { Spacing = 5 });
		var pickupTimeStack = new HorizontalStackLayout { Spacing = 5 };
		pickupTimeStack.Children.Add(TextLabel(AppResources.Time, "EticketText", "Bold"));
		pickupTimeStack.Children.Add(BoundLabel(new Binding("Booking.Pickup.Time", stringFormat: AppResources.DateTimeFormat), "EticketText"));
		pickupStack.Children.Add(pickupTimeStack);
		bookingStack.Children.Add(pickupStack);

		var dropoffStack = new VerticalStackLayout();
		dropoffStack.Children.Add(TextLabel(AppResources.Dropoff, "ETicketTitle"));
		var dropoffStopGrid = new Grid
		{
			ColumnSpacing = 5,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)
			}
		};
		var dropoffStopLabel = TextLabel(AppResources.Stop, "EticketText", "Bold");
		Grid.SetColumn(dropoffStopLabel, 0);
		dropoffStopGrid.Children.Add(dropoffStopLabel);
		var dropoffNameStack = new VerticalStackLayout();
		Grid.SetColumn(dropoffNameStack, 1);
		dropoffNameStack.Children.Add(BoundLabel(new Binding("Booking.Dropoff.Name"), "EticketText", "Medium"));
		dropoffNameStack.Children.Add(BoundLabel(new Binding("Booking.Dropoff.LocalityIndicatorOrBearing"), "EticketText", "Muted"));
		dropoffStopGrid.Children.Add(dropoffNameStack);
		dropoffStack.Children.Add(dropoffStopGrid);
		var dropoffTimeStack = new HorizontalStackLayout { Spacing = 5 };
		dropoffTimeStack.Children.Add(TextLabel(AppResources.Time, "EticketText", "Bold"));
		dropoffTimeStack.Children.Add(BoundLabel(new Binding("Booking.Dropoff.Time", stringFormat: AppResources.DateTimeFormat), "EticketText"));
		dropoffStack.Children.Add(dropoffTimeStack);
		bookingStack.Children.Add(dropoffStack);

		var passengersStack = new VerticalStackLayout();
		passengersStack.SetBinding(IsVisibleProperty, new Binding("Booking.PassengerDetails", converter: (IValueConverter)GetResource("NotEmptyListToBoolConverter")));
		passengersStack.Children.Add(TextLabel(AppResources.BookingPassengers, "ETicketTitle"));
		var passengersList = new VerticalStackLayout();
		passengersList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Booking.PassengerDetails"));
		BindableLayout.SetItemTemplate(passengersList, PassengerNameTemplate);
		passengersStack.Children.Add(passengersList);
		bookingStack.Children.Add(passengersStack);

		var productsStack = new VerticalStackLayout();
		productsStack.Children.Add(TextLabel(AppResources.BookingAdditionalProducts, "ETicketTitle"));
		var productsList = new VerticalStackLayout();
		productsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Booking.AllFields"));
		BindableLayout.SetItemTemplate(productsList, new DataTemplate(new CartItemTemplate().LoadDataTemplate));
		BindableLayout.SetEmptyViewTemplate(productsList, EmptyTemplate);
		productsStack.Children.Add(productsList);
		bookingStack.Children.Add(productsStack);

		bookingBorder.Content = bookingStack;
		mainStack.Children.Add(bookingBorder);

		// Terms card
		var termsBorder = CardBorder();
		termsBorder.SetBinding(IsVisibleProperty, new Binding("Ticket.Details.Terms", converter: (IValueConverter)GetResource("NullToBoolConverter")));
		var termsOuterStack = new VerticalStackLayout { Spacing = 20 };
		var termsStack = new VerticalStackLayout();
		termsStack.Children.Add(TextLabel(AppResources.TermsAndConditions, "ETicketTitle"));
		termsStack.Children.Add(BoundLabel(new Binding("Ticket.Details.Terms"), "EticketText"));
		termsOuterStack.Children.Add(termsStack);
		termsBorder.Content = termsOuterStack;
		mainStack.Children.Add(termsBorder);

		var contentGrid = new Grid { Padding = new Thickness(10) };
		contentGrid.Children.Add(mainStack);
		refreshView.Content = new ScrollView { Content = contentGrid };
		Content = refreshView;
	}
}
