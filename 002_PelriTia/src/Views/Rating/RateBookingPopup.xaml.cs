/*
 * Popup that returns a bool result and takes the rating view model as its binding context.
 */
using PelriTia.Helpers;
using CommunityToolkit.Maui.Views;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Rating;

public partial class RateBookingPopup : Popup<bool>
{
    public RateBookingPopup(RatingViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
