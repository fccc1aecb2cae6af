using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Services;

public partial class VehiclePage : Popup
{
    /// <summary>
    /// Popup whose bindings, such as the destination label, resolve against the injected view model.
    /// </summary>
    public VehiclePage(VehicleViewModel vm)
    {
        InitializeComponent();

        this.BindingContext = vm;
    }


    /// <summary>
    /// Clicked handler for the close button; closes through the view model's popup service.
    /// </summary>
    private void Close(object sender, EventArgs e)
    {
        ((VehicleViewModel)this.BindingContext).popupService.ClosePopupAsync(Shell.Current);
    }
}
