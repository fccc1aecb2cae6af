/*
 * Builds the group tickets page in code: a pull-to-refresh list of tappable group cards, an
 * empty-state view, and appearing/disappearing events forwarded to view-model commands.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;
using System.Collections.Generic;

namespace PelriTia.Views.Tickets;

public partial class GroupTicketsPage : ContentPage
{
    public GroupTicketsPage()
	{
        InitializeComponent();
    }

    /// <summary>
    /// Each card's tap command is read once when the template creates that card, not bound, so
    /// later changes don't reach existing cards.
    /// </summary>
    private void InitializeComponent()
    {
        Title = AppResources.MenuGroupTickets;

        var dataTemplate = new DataTemplate(() =>
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Auto },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = new Thickness(10, 10),
                ColumnSpacing = 20,
                RowSpacing = 5
            };

            var groupNumberLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
            };
            groupNumberLabel.SetBinding(Label.TextProperty, "PackageGroupNumber");

            var groupNumberLabelContainer = new Border
            {
                WidthRequest = 70, 
                HeightRequest = 45,
                BackgroundColor = Colors.Transparent,
                StrokeThickness = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                Content = groupNumberLabel,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 6
                },
                Stroke = (Application.Current.Resources["ColorDarkGrey"] as Color)!.WithAlpha(0.3f)
            };
            grid.Add(groupNumberLabelContainer, 0, 0);
            Grid.SetRowSpan(groupNumberLabelContainer, 4);

            var groupStateLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["ColorSecondary"]
            };
            Grid.SetColumn(groupStateLabel, 1);
            Grid.SetRow(groupStateLabel, 0);
            groupStateLabel.SetBinding(Label.TextProperty, "StateText");
            grid.Add(groupStateLabel);

            var groupSubjectLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
            };
            groupSubjectLabel.SetBinding(Label.TextProperty, "Subject");
            Grid.SetColumn(groupSubjectLabel, 1);
            Grid.SetRow(groupSubjectLabel, 1);
            grid.Add(groupSubjectLabel);

            var groupTextLabel = new Label
            {
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            groupTextLabel.SetBinding(Label.TextProperty, "Text");
            Grid.SetColumn(groupTextLabel, 1);
            Grid.SetRow(groupTextLabel, 2);
            grid.Add(groupTextLabel);

            var groupUpdatedDateLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Italic
            };
            groupUpdatedDateLabel.SetBinding(Label.TextProperty, "StateDate", converter: new DateTimeOffsetToStateDateConverter());
            Grid.SetColumn(groupUpdatedDateLabel, 1);
            Grid.SetRow(groupUpdatedDateLabel, 3);
            grid.Add(groupUpdatedDateLabel);

            var container = new Border
            {
                Padding = new Thickness(0, 0, 0, 5),
                Content = grid,
                StrokeThickness = 0,
                BackgroundColor = (Color)Application.Current.Resources["ColorWhiteNoDark"],
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = 8,
                },
            };
            container.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = CurrentPageBindingContext?.OnGroupTicketItemTappedCommand,
                CommandParameter = container
            });

            return container;
        });

        Resources = new ResourceDictionary
        {
            { "GroupTemplate", dataTemplate },
        };

        var eventToCommandBehavior3 = new EventToCommandBehavior
        {
            EventName = "Appearing"
        };
        eventToCommandBehavior3.SetBinding(EventToCommandBehavior.CommandProperty,
            new Binding(nameof(GroupTicketsViewModel.OnAppearingCommand)));
        eventToCommandBehavior3.SetBinding(BindableObject.BindingContextProperty, static (ContentPage x) => x.BindingContext, source: this);
        Behaviors.Add(eventToCommandBehavior3);

        var eventToCommandBehavior4 = new EventToCommandBehavior
        {
            EventName = "Disappearing"
        };

        eventToCommandBehavior4.SetBinding(EventToCommandBehavior.CommandProperty,
            new Binding(nameof(GroupTicketsViewModel.OnDisappearingCommand)));
        eventToCommandBehavior4.SetBinding(BindableObject.BindingContextProperty, static (ContentPage x) => x.BindingContext, source: this);
        Behaviors.Add(eventToCommandBehavior4);

        var bgImage = new Image
        {
            Source = ImageSource.FromFile("bg_map"),
            Aspect = Aspect.AspectFill,
            VerticalOptions = LayoutOptions.EndAndExpand
        };

        var root = new Grid();

        root.Add(bgImage);

        var refreshView = new RefreshView
        {
            IsEnabled = true,
            RefreshColor = (Color)Application.Current.Resources["ColorPrimary"],
            Content = new CollectionView
            {
                BackgroundColor = Colors.Transparent,
                SelectionMode = SelectionMode.None,
                ItemTemplate = dataTemplate
            }
        };

        // Empty View
        var emptyContainerView = new Grid
        {
            InputTransparent = true,
            CascadeInputTransparent = false,
            Children =
            {
                new VerticalStackLayout
                {
                    Spacing = 15,
                    Margin = new Thickness(20),
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new Image
                        {
                            Source = ImageSource.FromFile("emptystate_notifications"),
                            WidthRequest = 72,
                            HeightRequest = 72,
                        },
                        new Label
                        {
                            Text = AppResources.GroupNoGroups,
                            StyleClass = new List<string>
                            {
                                "NoItems"
                            }
                        },
                        new Label
                        {
                            Text = AppResources.GroupNoGroupsText,
                            StyleClass = new List<string>
                            {
                                "Paragraph",
                                "Center"
                            },
                            Margin = new Thickness(30,0)
                        },
                        new Label
                        {
                            Text = AppResources.PullToRefresh,
                            StyleClass = new List<string>
                            {
                                "Paragraph",
                                "Center"
                            },
                            Margin = new Thickness(30,0)
                        }
                    }
                }
            }
        };

        ((CollectionView)refreshView.Content).EmptyView = emptyContainerView;

        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding(nameof(GroupTicketsViewModel.GetGroupTicketsCommand)));
        ((CollectionView)refreshView.Content).SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(GroupTicketsViewModel.Items)));

        var refreshContainer = new Grid
        {
            Children =
            {
                refreshView
            }
        };
        root.Add(refreshContainer);
        Content = root;
    }
}
