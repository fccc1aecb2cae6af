/*
 * Builds the tickets page in code: ticket templates and a selector, appearing/disappearing
 * commands, title triggers, and a grouped list inside a pull-to-refresh view, all bound to the
 * view model set in the constructor.
 */
using System.Timers;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.TemplateSelectors;

namespace PelriTia.Views.Tickets;

public partial class MyTicketsPage : ContentPage
{
   private System.Timers.Timer timer;
   private DateTime lastUpdated;
   private MyTicketsPage CurrentPage;

   public MyTicketsPage(MyTicketsViewModel vm)
   {
      InitializeComponent();
      BindingContext = vm;
      Title = AppResources.MyTicketsTitle;

      // Any TicketUpdatedMessage makes the view model reload its tickets.
      WeakReferenceMessenger.Default.Register<TicketUpdatedMessage>(this, async (r, m) =>
      {
         await ((MyTicketsViewModel)BindingContext).RefreshTicketsAsync();
      });
   }

   private void InitializeComponent()
   {
      CurrentPage = this;
      RegisterCurrentPage();

      var ticketTemplateActive = new DataTemplate(LoadTicketTemplateActive);
      var ticketTemplatePurchased = new DataTemplate(LoadTicketTemplatePurchased);
      var ticketTemplatePending = new DataTemplate(LoadTicketTemplatePending);
      var ticketTemplatePaused = new DataTemplate(LoadTicketTemplatePaused);
      var ticketTemplateExpired = new DataTemplate(LoadTicketTemplateExpired);
      var ticketTemplateUnknown = new DataTemplate(LoadTicketTemplateUnknown);
      var listHeaderTemplate = new DataTemplate(LoadListHeaderTemplate);

      var ticketDataTemplateSelector = new TicketDataTemplateSelector
      {
         ActiveTemplate = ticketTemplateActive,
         InactiveTemplate = ticketTemplatePurchased,
         PendingTemplate = ticketTemplatePending,
         PausedTemplate = ticketTemplatePaused,
         ExpiredTemplate = ticketTemplateExpired,
         UnknownTemplate = ticketTemplateUnknown
      };

      Resources = new ResourceDictionary
      {
         { "TicketTemplateActive", ticketTemplateActive },
         { "TicketTemplatePurchased", ticketTemplatePurchased },
         { "TicketTemplatePending", ticketTemplatePending },
         { "TicketTemplatePaused", ticketTemplatePaused },
         { "TicketTemplateExpired", ticketTemplateExpired },
         { "TicketTemplateUnknown", ticketTemplateUnknown },
         { "ListHeaderTemplate", listHeaderTemplate },
         { "ticketDataTemplateSelector", ticketDataTemplateSelector }
      };

      Title = AppResources.MyTicketsTitle;

      var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
      appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
      appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: CurrentPage));
      Behaviors.Add(appearingBehavior);

      var disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
      disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
      disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: CurrentPage));
      Behaviors.Add(disappearingBehavior);

      var freeTicketsTitleTrigger = new DataTrigger(typeof(ContentPage))
      {
         Binding = new Binding("ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS"),
         Value = "True"
      };
      freeTicketsTitleTrigger.Setters.Add(new Setter { Property = Page.TitleProperty, Value = AppResources.Claimed });
      Triggers.Add(freeTicketsTitleTrigger);

      var expiredTitleTrigger = new DataTrigger(typeof(ContentPage))
      {
         Binding = new Binding("IsShowingExpired"),
         Value = "true"
      };
      expiredTitleTrigger.Setters.Add(new Setter { Property = Page.TitleProperty, Value = AppResources.Expired });
      Triggers.Add(expiredTitleTrigger);

      // Retry countdown for pending tickets
      var pendingLayout = new VerticalStackLayout { Spacing = 3 };
      pendingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("RetryCountdown.PercentRemaining",
         converter: (IValueConverter)FindResource("MathExpressionConverter"), converterParameter: "x>0")
      {
         TargetNullValue = "false",
         FallbackValue = "false"
      });

      var pendingLabel = new Label { StyleClass = new List<string> { "Small" } };
      pendingLabel.SetBinding(Label.TextProperty, new Binding("RetryCountdown.StringRemaining", stringFormat: "Pending item. Refreshing in {0}"));
      pendingLayout.Children.Add(pendingLabel);

      var pendingProgress = new ProgressBar();
      pendingProgress.SetBinding(ProgressBar.ProgressProperty, new Binding("RetryCountdown.DoubleRemaining"));
      pendingProgress.SetBinding(ProgressBar.ProgressColorProperty, new Binding("RetryCountdown.ColorIndicator"));
      pendingProgress.HeightRequest = 3;
      pendingLayout.Children.Add(pendingProgress);

      var statusGrid = new Grid { Padding = new Thickness(15, 7) };
      Grid.SetRow(statusGrid, 0);
      statusGrid.Children.Add(pendingLayout);

      var cachedLabel = new Label();
      cachedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Cached",
         converter: (IValueConverter)FindResource("IsNotNullObjectConverter"))
      {
         TargetNullValue = "false",
         FallbackValue = "false"
      });
      cachedLabel.SetBinding(Label.TextProperty, new Binding("Cached", stringFormat: AppResources.UpdatedDatePullToRefresh));
      cachedLabel.StyleClass = new List<string> { "Small", "Muted", "Center" };
      cachedLabel.SetValue(Label.TextColorProperty, FindResource("ColorTextMuted"));
      cachedLabel.VerticalOptions = LayoutOptions.Center;
      statusGrid.Children.Add(cachedLabel);

      // Expired tickets switch
      var expiredToggleLayout = new HorizontalStackLayout
      {
         HorizontalOptions = LayoutOptions.Start,
         Spacing = 5,
         Margin = new Thickness(15, 2)
      };
      Grid.SetRow(expiredToggleLayout, 2);

      expiredToggleLayout.Children.Add(new Label
      {
         Text = "Expired",
         StyleClass = new List<string> { "Small", "Muted" },
         VerticalOptions = LayoutOptions.Center
      });

      var expiredSwitch = new Switch();
      expiredSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsShowingExpired"));
      expiredSwitch.VerticalOptions = LayoutOptions.Center;
      expiredToggleLayout.Children.Add(expiredSwitch);

      // Ticket list
      var refreshView = new RefreshView { IsEnabled = true };
      Grid.SetRow(refreshView, 1);
      refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
      refreshView.SetValue(RefreshView.RefreshColorProperty, FindResource("ColorPrimary"));
      refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetTickets_Command"));

      var ticketsView = new CollectionView { BackgroundColor = Colors.Transparent };
      ticketsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Items"));
      ticketsView.SelectionMode = SelectionMode.None;
      ticketsView.ItemTemplate = ticketDataTemplateSelector;
      ticketsView.IsGrouped = true;
      ticketsView.GroupHeaderTemplate = listHeaderTemplate;

      var emptyLayout = new VerticalStackLayout
      {
         Spacing = 20,
         Margin = new Thickness(20),
         VerticalOptions = LayoutOptions.Center
      };
      emptyLayout.Children.Add(new Image
      {
         Source = ImageSource.FromFile("emptystate_ticket"),
         WidthRequest = 72,
         HeightRequest = 72
      });

      var emptyLabel = new Label
      {
         Text = AppResources.NoPurchasedTicketsRefresh,
         StyleClass = new List<string> { "NoItems" }
      };

      var freeTicketsEmptyTrigger = new DataTrigger(typeof(Label))
      {
         Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: CurrentPage),
         Value = "True"
      };
      freeTicketsEmptyTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoClaimedTicketsRefresh });
      emptyLabel.Triggers.Add(freeTicketsEmptyTrigger);

      var expiredEmptyTrigger = new DataTrigger(typeof(Label))
      {
         Binding = new Binding("IsShowingExpired"),
         Value = "True"
      };
      expiredEmptyTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoExpiredTickets });
      emptyLabel.Triggers.Add(expiredEmptyTrigger);

      emptyLayout.Children.Add(emptyLabel);

      var emptyGrid = new Grid();
      emptyGrid.Children.Add(emptyLayout);
      ticketsView.EmptyView = emptyGrid;

      refreshView.Content = ticketsView;

      var mainGrid = new Grid
      {
         RowDefinitions =
         {
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Star },
            new RowDefinition { Height = GridLength.Auto }
         }
      };
      mainGrid.Children.Add(statusGrid);
      mainGrid.Children.Add(expiredToggleLayout);
      mainGrid.Children.Add(refreshView);

      var rootGrid = new Grid();
      rootGrid.Children.Add(mainGrid);
      Content = rootGrid;
   }

   /// <summary>
   /// Looks in the page's resources first, then the application's, and returns null if neither has
   /// the key.
   /// </summary>
   private object FindResource(string key)
   {
      if (Resources.TryGetValue(key, out var value))
         return value;

      if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
         return value;

      return null;
   }
}
