/*
 * Builds the vehicle popup and binds it to the given view model.
 */
using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Services;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VehiclePage : Popup
{
	public VehiclePage(VehicleViewModel vehicleViewModel)
	{
		InitializeComponent();
		// Assigned after InitializeComponent has built the XAML elements.
		BindingContext = vehicleViewModel;
	}
}
