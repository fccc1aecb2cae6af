/*
 * Makes the sequence carousel show each item as a grid with one label bound to the AtcoCode of
 * that item's stop.
 */
using PelriTia.Models;
#nullable disable

namespace PelriTia.Views.Bookings;

public partial class BookingPage : ContentPage
{
    private void LoadDataTemplate()
    {
        // The factory builds a new grid and label each time the carousel creates an item view.
        _sequenceCarouselView.ItemTemplate = new DataTemplate(() =>
        {
            Grid wrapperGrid = new();
            Label label = new();
            label.SetBinding(
                              Label.TextProperty,
                              static (SequenceItem item) => item!.Stop!.AtcoCode
                                         );

            wrapperGrid.Children.Add(label);
            return wrapperGrid;
        });
    }
}
