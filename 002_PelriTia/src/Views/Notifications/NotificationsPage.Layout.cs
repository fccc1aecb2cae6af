/*
 * Builds the notifications page in code: a selector picks a lazily loaded template for each
 * notification, page Appearing and Disappearing events run view-model commands, and a
 * pull-to-refresh list shows an empty state when it has no items.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.TemplateSelectors;
using System.Diagnostics.CodeAnalysis;

namespace PelriTia.Views.Notifications;

[XamlFilePath("Views/Notifications/NotificationsPage.xaml")]
public partial class NotificationsPage : ContentPage
{
	/// <summary>
	/// CurrentPage is set first because the two behaviors bind their BindingContext to it as the
	/// source.
	/// </summary>
	[MemberNotNull(nameof(CurrentPage))]
	void InitializeComponent()
	{
		CurrentPage = this;

		var resources = new ResourceDictionary();
		Resources = resources;

		var busScanOnTemplate = new DataTemplate();
		busScanOnTemplate.LoadTemplate = new BusScanOnTemplateLoader { root = this, parentValues = new object[] { busScanOnTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("BusScanOnTemplate", busScanOnTemplate);

		var busScanOffTemplate = new DataTemplate();
		busScanOffTemplate.LoadTemplate = new BusScanOffTemplateLoader { root = this, parentValues = new object[] { busScanOffTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("BusScanOffTemplate", busScanOffTemplate);

		var bookingTemplate = new DataTemplate();
		bookingTemplate.LoadTemplate = new BookingTemplateLoader { root = this, parentValues = new object[] { bookingTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("BookingTemplate", bookingTemplate);

		var ticketTemplate = new DataTemplate();
		ticketTemplate.LoadTemplate = new TicketTemplateLoader { root = this, parentValues = new object[] { ticketTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("TicketTemplate", ticketTemplate);

		var genericContactTemplate = new DataTemplate();
		genericContactTemplate.LoadTemplate = new GenericContactTemplateLoader { root = this, parentValues = new object[] { genericContactTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("GenericContactTemplate", genericContactTemplate);

		var bookACoachContactTemplate = new DataTemplate();
		bookACoachContactTemplate.LoadTemplate = new BookACoachContactTemplateLoader { root = this, parentValues = new object[] { bookACoachContactTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("BookACoachContactTemplate", bookACoachContactTemplate);

		var serviceUpdateTemplate = new DataTemplate();
		serviceUpdateTemplate.LoadTemplate = new ServiceUpdateTemplateLoader { root = this, parentValues = new object[] { serviceUpdateTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("ServiceUpdateTemplate", serviceUpdateTemplate);

		var regionUpdateTemplate = new DataTemplate();
		regionUpdateTemplate.LoadTemplate = new RegionUpdateTemplateLoader { root = this, parentValues = new object[] { regionUpdateTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("RegionUpdateTemplate", regionUpdateTemplate);

		var journeyStartedTemplate = new DataTemplate();
		journeyStartedTemplate.LoadTemplate = new JourneyStartedTemplateLoader { root = this, parentValues = new object[] { journeyStartedTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("JourneyStartedTemplate", journeyStartedTemplate);

		var generalTemplate = new DataTemplate();
		generalTemplate.LoadTemplate = new GeneralTemplateLoader { root = this, parentValues = new object[] { generalTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("GeneralTemplate", generalTemplate);

		var unknownTemplate = new DataTemplate();
		unknownTemplate.LoadTemplate = new UnknownTemplateLoader { root = this, parentValues = new object[] { unknownTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("UnknownTemplate", unknownTemplate);

		var templateSelector = new NotificationTemplateSelector
		{
			BusScanOnTemplate = busScanOnTemplate,
			BusScanOffTemplate = busScanOffTemplate,
			BookingTemplate = bookingTemplate,
			JourneyStartedTemplate = journeyStartedTemplate,
			ServiceUpdateTemplate = serviceUpdateTemplate,
			RegionTemplate = regionUpdateTemplate,
			TicketTemplate = ticketTemplate,
			GenericContactTemplate = genericContactTemplate,
			BookACoachContactTemplate = bookACoachContactTemplate,
			GeneralTemplate = generalTemplate,
			UnknownTemplate = unknownTemplate
		};
		resources.Add("NotificationTemplateSelector", templateSelector);

		var affectedServicesTemplate = new DataTemplate();
		affectedServicesTemplate.LoadTemplate = new AffectedServicesTemplateLoader { root = this, parentValues = new object[] { affectedServicesTemplate, resources, this } }.LoadDataTemplate;
		resources.Add("AffectedServicesTemplate", affectedServicesTemplate);

		Title = "Recent notifications";

		var appearingBehavior = new EventToCommandBehavior();
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
		appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: CurrentPage));
		appearingBehavior.EventName = "Appearing";
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior();
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
		disappearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: CurrentPage));
		disappearingBehavior.EventName = "Disappearing";
		Behaviors.Add(disappearingBehavior);

		var rootGrid = new Grid();

		var backgroundImage = new Image
		{
			Source = ImageSource.FromFile("bg_map"),
			Aspect = Aspect.AspectFill,
			VerticalOptions = LayoutOptions.EndAndExpand
		};
		rootGrid.Children.Add(backgroundImage);

		var contentGrid = new Grid();

		var refreshView = new RefreshView { IsEnabled = true };
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
		if (Application.Current?.Resources.TryGetValue("ColorPrimary", out var colorPrimary) == true)
			refreshView.SetValue(RefreshView.RefreshColorProperty, colorPrimary);
		refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetItemsCommand"));

		var collectionView = new CollectionView
		{
			BackgroundColor = Colors.Transparent,
			ItemTemplate = templateSelector,
			SelectionMode = SelectionMode.Single
		};
		collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Items"));
		collectionView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, new Binding("ItemSelectedCommand"));
		collectionView.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, new Binding("SelectedItem", source: RelativeBindingSource.Self));

		var emptyStack = new StackLayout
		{
			Spacing = 15d,
			Margin = new Thickness(20d),
			VerticalOptions = LayoutOptions.Center
		};
		emptyStack.Children.Add(new Image
		{
			Source = ImageSource.FromFile("emptystate_notifications"),
			WidthRequest = 72d,
			HeightRequest = 72d
		});
		emptyStack.Children.Add(new Label
		{
			Text = AppResources.NoNotifications,
			StyleClass = new List<string> { "NoItems" }
		});
		emptyStack.Children.Add(new Label
		{
			Text = AppResources.NoNotificationWarning,
			StyleClass = new List<string> { "Paragraph", "Center" },
			Margin = new Thickness(30d, 0d)
		});

		var emptyGrid = new Grid();
		emptyGrid.Children.Add(emptyStack);
		collectionView.EmptyView = emptyGrid;

		refreshView.Content = collectionView;
		contentGrid.Children.Add(refreshView);
		rootGrid.Children.Add(contentGrid);
		Content = rootGrid;
	}
}
