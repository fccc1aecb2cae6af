/*
 * Builds the bookings page in code, bound to view-model properties and commands.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.Bookings;

public partial class MyBookingsPage
	: ContentPage
{
	public MyBookingsPage()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Date controls show only when ShowingActive is false.
	/// </summary>
	private void InitializeComponent()
	{
		var appearingBehavior = new EventToCommandBehavior { EventName = nameof(Appearing) };
		appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(MyBookingsViewModel.OnAppearingCommand));
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior { EventName = nameof(Disappearing) };
		disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(MyBookingsViewModel.OnDisappearingCommand));
		Behaviors.Add(disappearingBehavior);

		var invertedBool = new InvertedBoolConverter();

		var refreshView = new RefreshView();
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(MyBookingsViewModel.IsRefreshing));
		refreshView.SetBinding(RefreshView.CommandProperty, nameof(MyBookingsViewModel.GetCommand));

		var countdownProgress = new ProgressBar();
		countdownProgress.SetBinding(ProgressBar.ProgressProperty, "RetryCountdown.PercentRemaining");

		var countdownLabel = new Label { HorizontalOptions = LayoutOptions.Center };
		countdownLabel.SetBinding(Label.TextProperty, "RetryCountdown.StringRemaining");

		var countdownIndicator = new BoxView { HeightRequest = 4, HorizontalOptions = LayoutOptions.Start };
		countdownIndicator.SetBinding(VisualElement.WidthRequestProperty, "RetryCountdown.DoubleRemaining");
		countdownIndicator.SetBinding(BoxView.ColorProperty, "RetryCountdown.ColorIndicator");

		var countdownLayout = new VerticalStackLayout
		{
			Children = { countdownProgress, countdownLabel, countdownIndicator }
		};

		var resetButton = new Button { Text = "Reset dates" };
		resetButton.SetBinding(Button.CommandProperty, nameof(MyBookingsViewModel.ResetDateRangeCommand));
		resetButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyBookingsViewModel.ShowingActive), converter: invertedBool));

		var chooseButton = new Button { Text = "Choose dates" };
		chooseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyBookingsViewModel.ShowingActive), converter: invertedBool));
		chooseButton.SetBinding(Button.CommandProperty, nameof(MyBookingsViewModel.ChooseDateRangeCommand));

		var dateLabel = new Label { VerticalOptions = LayoutOptions.Center };
		dateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyBookingsViewModel.ShowingActive), converter: invertedBool));
		dateLabel.SetBinding(Label.TextProperty, "CurrentDate.Item1");

		var changeButton = new Button { Text = "Change" };
		changeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyBookingsViewModel.ShowingActive), converter: invertedBool));
		changeButton.SetBinding(Button.CommandProperty, nameof(MyBookingsViewModel.ChooseDateRangeCommand));

		var dateLayout = new HorizontalStackLayout
		{
			Spacing = 8,
			Children = { resetButton, chooseButton, dateLabel, changeButton }
		};

		var bookingsView = new CollectionView { IsGrouped = true };
		bookingsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(MyBookingsViewModel.GroupedItems));

		var grid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};
		grid.Add(countdownLayout, 0, 0);
		grid.Add(dateLayout, 0, 1);
		grid.Add(bookingsView, 0, 2);

		refreshView.Content = grid;
		Content = refreshView;
	}
}
