/*
 * Builds the page in code: a pull-to-refresh grid holding a retry countdown, upcoming/past filter
 * buttons and a grouped booking list, all bound to the binding context.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

public partial class MyBookingsPage : ContentPage
{
	private void InitializeComponent()
	{
		CurrentPage = this;

		var itemTemplate = new DataTemplate(new BookingTemplateLoader { root = this }.LoadDataTemplate);
		var listHeaderTemplate = new DataTemplate(new ListHeaderTemplateLoader { root = this }.LoadDataTemplate);
		Resources = new ResourceDictionary
		{
			{ "Template", itemTemplate },
			{ "ListHeaderTemplate", listHeaderTemplate },
		};

		Title = AppResources.MyBookingsTitle;

		var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
		appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
		disappearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
		Behaviors.Add(disappearingBehavior);

		var refreshView = new RefreshView();
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
		refreshView.SetValue(RefreshView.RefreshColorProperty, FindStaticResource("ColorPrimary"));
		refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetCommand"));

		var rootGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto),
			},
		};
		rootGrid.SetValue(BackgroundColorProperty, FindStaticResource("ColorNavBar"));

		var countdownStack = new VerticalStackLayout { Spacing = 3, Padding = new Thickness(10) };
		Grid.SetRow(countdownStack, 0);
		countdownStack.SetBinding(IsVisibleProperty, new Binding(
			"RetryCountdown.PercentRemaining",
			converter: FindStaticResource("MathExpressionConverter") as IValueConverter,
			converterParameter: "x>0")
		{
			TargetNullValue = "false",
			FallbackValue = "false",
		});

		var countdownLabel = new Label { StyleClass = new List<string> { "Small", "White" } };
		countdownLabel.SetBinding(Label.TextProperty, new Binding("RetryCountdown.StringRemaining", stringFormat: "Pending item. Refreshing in {0}"));
		countdownStack.Children.Add(countdownLabel);

		var countdownProgress = new ProgressBar { HeightRequest = 3, BackgroundColor = Colors.White };
		countdownProgress.SetBinding(ProgressBar.ProgressProperty, new Binding("RetryCountdown.DoubleRemaining"));
		countdownProgress.SetBinding(ProgressBar.ProgressColorProperty, new Binding("RetryCountdown.ColorIndicator"));
		countdownStack.Children.Add(countdownProgress);
		rootGrid.Children.Add(countdownStack);

		var filterGrid = new Grid
		{
			Margin = new Thickness(20, 8),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
			},
		};
		Grid.SetRow(filterGrid, 1);

		var filterButtons = new HorizontalStackLayout { Spacing = 10 };
		Grid.SetColumn(filterButtons, 0);

		var upcomingButton = new Button
		{
			CornerRadius = 16,
			Text = "Upcoming",
			StyleClass = new List<string> { "Small", "White", "Rounded" },
			Padding = new Thickness(15, 7),
		};
		upcomingButton.SetBinding(Button.CommandProperty, new Binding("ResetDateRangeCommand"));
		var upcomingInactiveTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("ShowingActive"), Value = "False" };
		upcomingInactiveTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Colors.Transparent });
		upcomingInactiveTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Colors.White });
		upcomingButton.Triggers.Add(upcomingInactiveTrigger);
		filterButtons.Children.Add(upcomingButton);

		var pastButton = new Button
		{
			CornerRadius = 16,
			Text = "Past",
			StyleClass = new List<string> { "Small", "White", "Rounded" },
			Padding = new Thickness(15, 7),
		};
		pastButton.SetBinding(Button.CommandProperty, new Binding("ChooseDateRangeCommand"));
		var pastInactiveTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("ShowingActive"), Value = "true" };
		pastInactiveTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Colors.Transparent });
		pastInactiveTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Colors.White });
		pastButton.Triggers.Add(pastInactiveTrigger);
		filterButtons.Children.Add(pastButton);
		filterGrid.Children.Add(filterButtons);

		var monthButton = new Button
		{
			StyleClass = new List<string> { "Bold" },
			Padding = new Thickness(0),
			TextTransform = TextTransform.Default,
			HeightRequest = 30,
		};
		Grid.SetColumn(monthButton, 1);
		monthButton.SetBinding(Button.TextProperty, new Binding("CurrentDate.Item1", stringFormat: "{0:MMMM yyyy}"));
		monthButton.SetBinding(IsVisibleProperty, new Binding("ShowingActive", converter: FindStaticResource("BoolInverseConverter") as IValueConverter));
		monthButton.SetBinding(Button.CommandProperty, new Binding("ChooseDateRangeCommand"));
		filterGrid.Children.Add(monthButton);
		rootGrid.Children.Add(filterGrid);

		var bookingsView = new CollectionView
		{
			Margin = new Thickness(20, 0),
			BackgroundColor = Colors.Transparent,
			ItemTemplate = itemTemplate,
			IsGrouped = true,
			GroupHeaderTemplate = listHeaderTemplate,
			SelectionMode = SelectionMode.None,
			ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10 },
		};
		Grid.SetRow(bookingsView, 2);
		bookingsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedItems"));

		var emptyStack = new VerticalStackLayout
		{
			Spacing = 20,
			Margin = new Thickness(20),
			VerticalOptions = LayoutOptions.Center,
		};
		emptyStack.Children.Add(new Image
		{
			Source = ImageSource.FromFile("emptystate_ticket"),
			WidthRequest = 72,
			HeightRequest = 72,
		});
		emptyStack.Children.Add(new Label
		{
			Text = AppResources.NoBookings,
			StyleClass = new List<string> { "NoItems", "White" },
		});
		var emptyGrid = new Grid();
		emptyGrid.Children.Add(emptyStack);
		bookingsView.EmptyView = emptyGrid;
		rootGrid.Children.Add(bookingsView);

		refreshView.Content = rootGrid;
		Content = refreshView;
	}

	private object FindStaticResource(string key)
	{
		// Page resources take precedence over application resources, and a key found in neither
		// returns null.
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
