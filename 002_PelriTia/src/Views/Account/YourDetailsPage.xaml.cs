/*
 * Builds the page's XAML-defined layout and binds it to the supplied account view model.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using PelriTia.Resources;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Controls;

namespace PelriTia.Views.Account;

public partial class YourDetailsPage : ContentPage
{
    public YourDetailsPage( AccountViewModel vm )
    {
        InitializeComponent();
        // Child elements in the page inherit this binding context for their bindings.
        BindingContext = vm;
    }
}
