/*
 * Builds the page from its XAML and binds it to the view model passed in.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using PelriTia.Models;
using PelriTia.Services;
using Humanizer;
using Button = Microsoft.Maui.Controls.Button;

namespace PelriTia.Views.Tickets;

public partial class MTicketPage : ContentPage
{
    public MTicketPage(MTicketViewModel vm)
    {
        InitializeComponent();
        // Set after InitializeComponent so the created XAML elements inherit this context.
        BindingContext = vm;
    }
}
