/*
 * Loads the page's XAML layout, then binds it to the supplied view model.
 */
using CommunityToolkit.Maui.Behaviors;

namespace PelriTia.Views.Menu;

public partial class MainMenuPage : ContentPage
{
    public MainMenuPage(MenuViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
