/*
 * Builds, in code, the list item for a pending ticket: a bordered card whose upper half shows the
 * dimmed ticket image and price beside the ticket name, fare name and purchase date, and whose
 * lower half, below a separator line, shows a "being processed" message with a pull-to-refresh
 * hint. LoadDataTemplate assembles this tree from the innermost views outward and returns the
 * outer stack layout. Every binding without an explicit source resolves against the item's binding
 * context, which is expected to expose Ticket, PurchasedDate and IsRecent. FindResource supplies
 * the converters and colors, looking in root's resources before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia.Resources.StringResources;
using DataTemplate = Microsoft.Maui.Controls.DataTemplate;

#nullable disable
namespace PelriTia.Views.Tickets;
public partial class MyTicketsPage : ContentPage
{
  private sealed partial class TicketItemTemplatePending
  {
    internal object LoadDataTemplate()
    {
      Image ticketImage = new Image
      {
        WidthRequest = 54.0,
        HeightRequest = 54.0,
        Aspect = Aspect.AspectFill,
        HorizontalOptions = LayoutOptions.Center
      };
      // FindResource returns null for a missing key, so without EnsureHttpConverter the image URL
      // is bound with no converter at all.
      ticketImage.SetBinding(Image.SourceProperty, new Binding("Ticket.Image", converter: (IValueConverter) FindResource("EnsureHttpConverter")));

      Label priceLabel = new Label
      {
        StyleClass = new List<string> { "TicketText", "Center", "Bold", "Uppercase" }
      };
      priceLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Price.DisplayTotal"));
      // The trigger compares the bound Total with the string "0". On a match the label shows the
      // localized Free text instead of DisplayTotal, and it reverts once the values stop matching.
      DataTrigger freeTrigger = new DataTrigger(typeof (Label))
      {
        Binding = new Binding("Ticket.Fare.Price.Total"),
        Value = "0"
      };
      freeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.Free });
      priceLabel.Triggers.Add(freeTrigger);

      // The 0.3 opacity dims the ticket details in both columns, while the status area in row 1
      // stays fully opaque.
      VerticalStackLayout leftColumn = new VerticalStackLayout
      {
        Margin = new Thickness(20.0, 20.0, 0.0, 20.0),
        Opacity = 0.3
      };
      Grid.SetRow(leftColumn, 0);
      Grid.SetColumn(leftColumn, 0);
      leftColumn.Children.Add(ticketImage);
      leftColumn.Children.Add(priceLabel);

      Label ticketNameLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
      ticketNameLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Name"));

      Label fareNameLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
      fareNameLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Name"));

      Label dateLabel = new Label { StyleClass = new List<string> { "TicketText" } };
      dateLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
      // This trigger reads a configuration flag from the binding context of the element named
      // CurrentPage, not from the ticket item. When that flag is "True", the Setter swaps in a new
      // binding that formats PurchasedDate with the claimed wording instead of the purchased
      // wording.
      DataTrigger claimedTrigger = new DataTrigger(typeof (Label))
      {
        Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: root.FindByName("CurrentPage")),
        Value = "True"
      };
      claimedTrigger.Setters.Add(new Setter
      {
        Property = Label.TextProperty,
        Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
      });
      dateLabel.Triggers.Add(claimedTrigger);

      VerticalStackLayout rightColumn = new VerticalStackLayout
      {
        Spacing = 5.0,
        Margin = new Thickness(20.0),
        Opacity = 0.3
      };
      Grid.SetRow(rightColumn, 0);
      Grid.SetColumn(rightColumn, 1);
      rightColumn.Children.Add(ticketNameLabel);
      rightColumn.Children.Add(fareNameLabel);
      rightColumn.Children.Add(dateLabel);

      BoxView separator = new BoxView();
      Grid.SetRow(separator, 0);
      // The separator sits in row 0 of statusGrid, which is fixed at height 1, so it renders as a
      // thin horizontal line.
      separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));

      Label processingLabel = new Label
      {
        Text = AppResources.YourTicketIsBeingProcessed,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalTextAlignment = TextAlignment.Center
      };

      Image refreshIcon = new Image
      {
        WidthRequest = 16.0,
        HeightRequest = 16.0
      };
      // With path "." and the literal "fas, sync-alt" as its source, the binding hands that string
      // itself to the FontAwesome converter, with the primary color as the parameter.
      refreshIcon.SetBinding(Image.SourceProperty, new Binding(".", converter: (IValueConverter) FindResource("FontAwesomeConverter"), converterParameter: FindResource("ColorPrimary"), source: "fas, sync-alt"));

      Label pullToRefreshLabel = new Label
      {
        Text = AppResources.PullToRefresh,
        VerticalTextAlignment = TextAlignment.Center,
        HorizontalTextAlignment = TextAlignment.Center
      };

      HorizontalStackLayout refreshRow = new HorizontalStackLayout
      {
        HorizontalOptions = LayoutOptions.Center
      };
      refreshRow.Children.Add(refreshIcon);
      refreshRow.Children.Add(pullToRefreshLabel);

      VerticalStackLayout statusLayout = new VerticalStackLayout
      {
        HorizontalOptions = LayoutOptions.Center,
        Margin = new Thickness(10.0),
        Spacing = 10.0
      };
      Grid.SetRow(statusLayout, 1);
      statusLayout.Children.Add(processingLabel);
      statusLayout.Children.Add(refreshRow);

      // Row 0 holds the 1-unit separator and row 1 sizes to the status text. The grid is placed in
      // row 1 of contentGrid and spans both of its columns.
      Grid statusGrid = new Grid
      {
        RowDefinitions =
        {
          new RowDefinition(new GridLength(1.0)),
          new RowDefinition(GridLength.Auto)
        }
      };
      Grid.SetRow(statusGrid, 1);
      Grid.SetColumnSpan(statusGrid, 2);
      statusGrid.Children.Add(separator);
      statusGrid.Children.Add(statusLayout);

      // The Auto column takes the width of the image and price, and the Star column gives all
      // remaining width to the text column.
      Grid contentGrid = new Grid
      {
        ColumnDefinitions =
        {
          new ColumnDefinition(GridLength.Auto),
          new ColumnDefinition(GridLength.Star)
        },
        RowDefinitions =
        {
          new RowDefinition(GridLength.Auto),
          new RowDefinition(GridLength.Auto)
        }
      };
      contentGrid.Children.Add(leftColumn);
      contentGrid.Children.Add(rightColumn);
      contentGrid.Children.Add(statusGrid);

      Border border = new Border
      {
        StrokeThickness = 1.0,
        Content = contentGrid
      };
      border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

      // There is no top padding, so consecutive cards are spaced only by each card's 15-unit
      // bottom padding.
      Grid paddingGrid = new Grid
      {
        Padding = new Thickness(15.0, 0.0, 15.0, 15.0)
      };
      paddingGrid.Children.Add(border);

      Grid cardGrid = new Grid
      {
        BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent
      };
      // The background stays transparent unless the item's IsRecent equals "true", in which case
      // the whole card, padding included, turns white.
      DataTrigger recentTrigger = new DataTrigger(typeof (Grid))
      {
        Binding = new Binding("IsRecent"),
        Value = "true"
      };
      recentTrigger.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = Microsoft.Maui.Graphics.Colors.White
      });
      cardGrid.Triggers.Add(recentTrigger);
      cardGrid.Children.Add(paddingGrid);

      VerticalStackLayout verticalStackLayout = new VerticalStackLayout
      {
        Spacing = 0.0
      };
      verticalStackLayout.Children.Add(cardGrid);
      return verticalStackLayout;
    }

    /// <summary>
    /// Returns the first match from root's resources, when root is a VisualElement, or else from
    /// the application's resources. Returns null when neither holds the key.
    /// </summary>
    private object FindResource(string key)
    {
      if (root is VisualElement page && page.Resources.TryGetValue(key, out object value))
        return value;
      if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        return value;
      return null;
    }
  }
}
