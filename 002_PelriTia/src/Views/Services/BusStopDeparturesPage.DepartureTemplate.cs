/*
 * Builds, in code, the visual for one departure row: a tappable grid whose first row shows the
 * line name, the destination, a cancelled or estimate line and the times, and whose second row
 * holds a thin separator. Text and visibility bind to the row's own item, while the tap command
 * and the strike-through state bind to the BindingContext of CurrentPage. Colours and converters
 * come from FindStaticResource. Two trigger helpers give several labels the same colour and
 * strike-through styling.
 */
namespace PelriTia.Views.Services;

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using PelriTia.Views._Templates;

public partial class BusStopDeparturesPage : ContentPage
{
  internal object LoadDepartureTemplate()
  {
    // Row 0 sizes to its content; row 1 is fixed at one unit high for the separator added at the
    // end.
    var departureTemplate = new Grid
    {
      RowSpacing = 0,
      VerticalOptions = LayoutOptions.Fill,
      RowDefinitions =
      {
        new RowDefinition { Height = GridLength.Auto },
        new RowDefinition { Height = new GridLength(1) }
      }
    };

    var tap = new TapGestureRecognizer();
    // The command is read from CurrentPage's BindingContext rather than from the row item, so
    // every row invokes the same command.
    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedDepartureCommand", source: CurrentPage));
    // The "." path hands the whole departure item, not one of its properties, to that command as
    // its parameter.
    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
    departureTemplate.GestureRecognizers.Add(tap);

    var contentGrid = new Grid
    {
      Padding = new Thickness(15),
      ColumnSpacing = 5,
      ColumnDefinitions =
      {
        new ColumnDefinition { Width = GridLength.Star },
        new ColumnDefinition { Width = GridLength.Auto }
      }
    };
    Grid.SetRow(contentGrid, 0);

    // Wrapping lets the details drop below the line name when the name, the gap and the details
    // don't fit on one flex line.
    var lineLayout = new FlexLayout
    {
      Wrap = FlexWrap.Wrap,
      Direction = FlexDirection.Row,
      AlignItems = FlexAlignItems.Start,
      AlignContent = FlexAlignContent.End,
      VerticalOptions = LayoutOptions.Start
    };
    Grid.SetColumn(lineLayout, 0);

    var serviceName = new ServiceNameTemplate
    {
      VerticalOptions = LayoutOptions.Center,
      HorizontalOptions = LayoutOptions.Start
    };
    serviceName.SetBinding(ServiceNameTemplate.NameProperty, new Binding("LineName"));
    lineLayout.Children.Add(serviceName);

    // Fixed 10-unit gap between the line name and the details; its zero height adds nothing to the
    // row height.
    lineLayout.Children.Add(new BoxView { WidthRequest = 10, HeightRequest = 0 });

    var detailsLayout = new VerticalStackLayout
    {
      Spacing = 0,
      VerticalOptions = LayoutOptions.Center
    };
    // Grow 1 lets the details take whatever width the flex line has left after the name and the
    // gap.
    FlexLayout.SetGrow(detailsLayout, 1);

    var towardsLayout = new FlexLayout { Wrap = FlexWrap.Wrap };
    towardsLayout.Children.Add(new Label
    {
      Text = "towards",
      StyleClass = new List<string> { "Muted" },
      Margin = new Thickness(0, 0, 2, 0)
    });

    var towardsLabel = new Label
    {
      StyleClass = new List<string> { "Muted" },
      LineBreakMode = LineBreakMode.TailTruncation
    };
    towardsLabel.SetBinding(Label.TextProperty, new Binding("Towards"));
    towardsLayout.Children.Add(towardsLabel);
    detailsLayout.Children.Add(towardsLayout);

    var cancelledLabel = new Label
    {
      Text = "CANCELLED",
      StyleClass = new List<string> { "Bold" },
      TextColor = FindStaticResource("ColorDanger") as Microsoft.Maui.Graphics.Color
    };
    cancelledLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCancelled"));
    detailsLayout.Children.Add(cancelledLabel);

    var estimatedLabel = new Label();
    estimatedLabel.SetBinding(Label.TextProperty, new Binding("EstimatedStr"));
    // Visibility is IsCancelled passed through the converter stored under the BoolInverseConverter
    // key; if that resource is missing, the cast leaves the binding without a converter.
    estimatedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCancelled", converter: FindStaticResource("BoolInverseConverter") as IValueConverter));
    estimatedLabel.Triggers.Add(CreateRealTimeTrigger());
    estimatedLabel.Triggers.Add(CreateRefreshingTrigger());
    detailsLayout.Children.Add(estimatedLabel);

    lineLayout.Children.Add(detailsLayout);
    contentGrid.Children.Add(lineLayout);

    var timesLayout = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center };
    Grid.SetColumn(timesLayout, 1);

    var scheduledLabel = new Label
    {
      FontSize = 14,
      HorizontalOptions = LayoutOptions.End
    };
    // HH is the 24-hour clock, so a scheduled departure at 2:05 pm shows as "14:05".
    scheduledLabel.SetBinding(Label.TextProperty, new Binding("ScheduledDepartureTime", stringFormat: "{0:HH:mm}"));
    // When IsOnSchedule matches, the scheduled time grows from 14 to 24 so it reads as the main
    // time.
    scheduledLabel.Triggers.Add(new DataTrigger(typeof(Label))
    {
      Binding = new Binding("IsOnSchedule"),
      Value = "true",
      Setters = { new Setter { Property = Label.FontSizeProperty, Value = 24d } }
    });
    scheduledLabel.Triggers.Add(CreateRealTimeTrigger());
    timesLayout.Children.Add(scheduledLabel);

    var expectedLabel = new Label { FontSize = 16 };
    // A DepartureTime of 14:12 shows as "Exp. 14:12".
    expectedLabel.SetBinding(Label.TextProperty, new Binding("DepartureTime", stringFormat: "Exp. {0:HH:mm}"));
    expectedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOnSchedule", converter: FindStaticResource("BoolInverseConverter") as IValueConverter));
    expectedLabel.HorizontalOptions = LayoutOptions.End;
    expectedLabel.Triggers.Add(CreateRefreshingTrigger());
    timesLayout.Children.Add(expectedLabel);

    contentGrid.Children.Add(timesLayout);
    departureTemplate.Children.Add(contentGrid);

    // No size is set, so it fills the one-unit row 1, starting 15 units in to line up with the
    // content padding.
    var separator = new BoxView
    {
      Margin = new Thickness(15, 0, 0, 0),
      BackgroundColor = FindStaticResource("ColorSeperator") as Microsoft.Maui.Graphics.Color
    };
    Grid.SetRow(separator, 1);
    departureTemplate.Children.Add(separator);

    return departureTemplate;
  }

  /// <summary>
  /// The estimate and scheduled labels share this trigger: when the item's RealTime matches, their
  /// text takes the ColorPrimary resource.
  /// </summary>
  DataTrigger CreateRealTimeTrigger()
  {
    return new DataTrigger(typeof(Label))
    {
      Binding = new Binding("RealTime"),
      Value = "true",
      Setters = { new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("ColorPrimary") } }
    };
  }

  /// <summary>
  /// The binding's source is the page rather than the row item, so one page-level value strikes
  /// through the estimate and expected times of every row at once.
  /// </summary>
  DataTrigger CreateRefreshingTrigger()
  {
    return new DataTrigger(typeof(Label))
    {
      Binding = new Binding("BindingContext.NeedsFrefreshing", source: CurrentPage),
      Value = "True",
      Setters = { new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Strikethrough } }
    };
  }

  /// <summary>
  /// The page's own resources are searched first, then the application's, and null comes back when
  /// neither has the key; callers cast with "as", so a missing or wrongly typed resource leaves the
  /// property null.
  /// </summary>
  object FindStaticResource(string key)
  {
    if (Resources.TryGetValue(key, out var value))
      return value;
    if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
      return value;
    return null;
  }
}
