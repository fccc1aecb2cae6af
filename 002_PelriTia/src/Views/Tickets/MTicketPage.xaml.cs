using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using MibeNo.Text;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.ViewModels;
using Humanizer;
using PelriTia.Views.Pages;
using PelriTia.Views.Popups;
using Button = Microsoft.Maui.Controls.Button;

namespace PelriTia.Views.Tickets;

[XamlFilePath("Views/Tickets/MTicketPage.xaml")]
public partial class MTicketPage : ContentPage
{
    /// <summary>
    /// The view model is injected rather than created here, so its lifetime and registration are
    /// decided by the caller.
    /// </summary>
    public MTicketPage(MTicketViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the XAML bindings created there resolve against this
        // view model.
        BindingContext = vm;
    }
}
