/*
 * Builds the notifications page in C# markup. A new view model becomes the binding context, and a
 * collection view of notification cards sits inside a refresh view inside a scroll view. The
 * page's Appearing and Disappearing events run view model commands. The refresh state is two-way
 * bound, and selection changes pass the selected item to a view model command. Each card comes
 * from a static template whose bindings resolve against one notification item, not the page.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Markup.LeftToRight;

using Microsoft.Maui.Controls.Shapes;

using PelriTia.ViewModels;

using static CommunityToolkit.Maui.Markup.GridRowsColumns;

namespace PelriTia.Views.Notifications;
public partial class NotificationsPage : ContentPage
{
    public NotificationsPage()
    {
        NotificationsViewModel notificationsViewModel = new();

        BindingContext = notificationsViewModel;

        ScrollView scrollView = new();

        CollectionView collectionView = new();

        RefreshView refreshView = new() { Content = collectionView };

        scrollView.Content = refreshView;

        Content = scrollView;

        // Besides the bindings below, the view model also gets a direct reference to this
        // collection view.
        notificationsViewModel.NotificationsView = collectionView;

        // The behavior's BindingContext is bound to the page's own, so the command binding typed
        // against NotificationsViewModel has a source; without this second Bind the Appearing
        // command would not resolve.
        Behaviors.Add( new EventToCommandBehavior { EventName = nameof( Appearing ) }
            .Bind( EventToCommandBehavior.CommandProperty, static (NotificationsViewModel source) => source.OnAppearingCommand )
            .Bind( BindingContextProperty, static (ContentPage source) => source.BindingContext, static (ContentPage destination, object value) => destination.BindingContext = value, source: this ) );

        // Same pairing as for Appearing: the command binding works only because the page's
        // BindingContext is copied onto the behavior.
        Behaviors.Add( new EventToCommandBehavior { EventName = nameof( Disappearing ) }
            .Bind( EventToCommandBehavior.CommandProperty, static (NotificationsViewModel source) => source.OnDisappearingCommand )
            .Bind( BindingContextProperty, static (ContentPage source) => source.BindingContext, static (ContentPage destination, object value) => destination.BindingContext = value, source: this ) );

        // Two-way, so a pull gesture writes true into IsRefreshing, and a value the view model
        // writes there shows or hides the spinner.
        refreshView.Bind( RefreshView.IsRefreshingProperty, static (NotificationsViewModel source) => source.IsRefreshing, static (NotificationsViewModel destination, bool value) => destination.IsRefreshing = value, source: notificationsViewModel );

        // OneTime reads GetItemsCommand once, so replacing that command on the view model later
        // would not reach the refresh view.
        refreshView.Bind( RefreshView.CommandProperty, static (NotificationsViewModel source) => source.GetItemsCommand, mode: BindingMode.OneTime, source: notificationsViewModel );

        // The command parameter is bound to this collection view's own SelectedItem, so
        // ItemSelectedCommand receives the newly selected item, or null when the selection is
        // cleared.
        collectionView.Bind( CollectionView.ItemsSourceProperty, static (NotificationsViewModel source) => source.Items, static (NotificationsViewModel destination, List<PelriTia.Models.NotificationItem> value) => destination.Items = value, source: notificationsViewModel )
            .Bind( CollectionView.SelectionChangedCommandProperty, static (NotificationsViewModel source) => source.ItemSelectedCommand, mode: BindingMode.OneTime, source: notificationsViewModel )
            .Bind( CollectionView.SelectionChangedCommandParameterProperty, static (CollectionView source) => source.SelectedItem, static (CollectionView destination, object value) => destination.SelectedItem = value, source: collectionView )
            .ItemTemplate( new DataTemplate( OnNotificationItemTemplateSelected ) );
    }

    /// <summary>
    /// DataTemplate calls this factory for each card it creates; being static, it captures no page
    /// state.
    /// </summary>
    static Border OnNotificationItemTemplateSelected()
    {
        // Card layout: a 64-unit image spans all three rows of the Auto column, and the star
        // column holds title, timestamp and author lines. The timestamp uses the "f" format (long
        // date plus short time in the current culture), and the author line joins AuthorName and
        // AuthorTitle through DisplayNameLabelTextConverter; both of these bindings are OneTime,
        // so later changes to those properties are not shown.
        return new Border
        {
            StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius( 12 )
            },

            Margin = 10,

            Padding = 4,

            Content = new Grid
            {
                RowDefinitions = Rows.Define( GridLength.Auto, GridLength.Auto, GridLength.Auto ),

                ColumnDefinitions = Columns.Define( GridLength.Auto, GridLength.Star ),

                Children =
                {
                    new Image()
                        .Column(0)
                        .Center()
                        .Margin(4)
                        .RowSpan(3)
                        .Size( 64 )
                        .Bind( Image.SourceProperty, static (PelriTia.Models.NotificationItem x) => x.ImageSource ),

                    new Label()
                        .Column(1)
                        .Row(0)
                        .Bold()
                        .FontSize( 24 )
                        .Margin( 0, 2 )
                        .Start()
                        .Bind( Label.TextProperty, static (PelriTia.Models.NotificationItem x) => x.Title ),

                    new Label()
                        .Column(1)
                        .Row(1)
                        .Italic()
                        .FontSize(14)
                        .Margin( 0, 2 )
                        .Start()
                        .Bind( Label.TextProperty, static (PelriTia.Models.NotificationItem x) => x.CreatedAtUtc, convert: static (System.DateTimeOffset x) => x.ToString("f"), mode: BindingMode.OneTime ),

                    new Label()
                        .Column(1)
                        .Row(2)
                        .Bold()
                        .FontSize(12)
                        .Margin( 0, 2 )
                        .Start()
                        .Invoke( static label => label.SetBinding( Label.TextProperty, new MultiBinding
                        {
                            Bindings =
                            {
                                new Binding( nameof( PelriTia.Models.NotificationItem.AuthorName ) ),
                                new Binding( nameof( PelriTia.Models.NotificationItem.AuthorTitle ) ),
                            },
                            Converter = PelriTia.Configuration.DisplayNameLabelTextConverter.Instance,
                            Mode = BindingMode.OneTime,
                        } ) ),
                },
            }
            .Fill(),
        }
        .Left()
        .Top();
    }
}
