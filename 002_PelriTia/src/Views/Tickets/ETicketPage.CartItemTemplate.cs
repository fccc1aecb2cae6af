/*
 * Builds one cart row for the e-ticket page: a horizontal row holding a muted quantity label and a
 * bold name label, both bound to fields of the row's binding context.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.Views.Tickets;

public partial class ETicketPage : ContentPage
{
  sealed partial class CartItemTemplate
  {
    internal object LoadDataTemplate()
    {
      var layout = new HorizontalStackLayout
      {
        Spacing = 5.0
      };

      var quantityLabel = new Label
      {
        LineBreakMode = LineBreakMode.TailTruncation,
        StyleClass = new List<string> { "Muted" }
      };
      // The format string turns a Quantity of 3 into "3 x".
      quantityLabel.SetBinding(Label.TextProperty, new Binding(nameof(CartFieldsObject.Quantity), stringFormat: "{0} x"));
      layout.Children.Add(quantityLabel);

      var nameLabel = new Label
      {
        LineBreakMode = LineBreakMode.TailTruncation,
        StyleClass = new List<string> { "Bold" }
      };
      nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CartFieldsObject.Name)));
      layout.Children.Add(nameLabel);

      // Each call builds new views, so rows share no controls.
      return layout;
    }
  }
}
