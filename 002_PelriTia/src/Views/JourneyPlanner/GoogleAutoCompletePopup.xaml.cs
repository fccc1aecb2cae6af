/*
 * Popup whose XAML bindings read from the given view model and whose result is a Prediction.
 */
using CommunityToolkit.Maui.Views;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Views.JourneyPlanner;

public partial class GoogleAutoCompletePopup : Popup<Prediction>
{
    public GoogleAutoCompletePopup(GoogleAutocompleteViewModel vm)
    {
        InitializeComponent();
        // The markup built above binds to this view model.
        BindingContext = vm;
    }
}
