/*
 * Sets the given view model as binding context, builds the XAML-defined layout, then gives the
 * icon image fixed tooltip text.
 */
using CommunityToolkit.Maui.Views;
using PelriTia.ViewModels.Services;

namespace PelriTia.Views.Services;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VehiclePage
{
    public VehiclePage(VehicleViewModel viewModel)
    {
        BindingContext = viewModel;

        InitializeComponent();

        ToolTipProperties.SetText(IconImage, "info description");
    }
}
