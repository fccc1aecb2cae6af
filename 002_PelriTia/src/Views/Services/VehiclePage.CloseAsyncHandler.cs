/*
 * Shows a popup page that builds its components on construction and dismisses itself when an
 * attached event fires.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Layouts;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Services;

public partial class VehiclePage : Popup
{
    public VehiclePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Has the event-handler signature, so it can be attached to a control's event.
    /// </summary>
    private async void Close(object? sender, EventArgs e)
    {
        await CloseAsync().ConfigureAwait(false);
    }
}
