/*
 * Gives the partial BuyTicketsPage a constructor with no arguments, which only builds the page's
 * markup-defined content.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;

using PelriTia.Abstractions;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.Views;
using PelriTia.Views.Authentication;
using PelriTia.Views.Payment;
using PelriTia.Views.Rides;

using Passenger.LocalLibrary;
using PelriTia.Models.Authentication;
using PelriTia.Models.StoreAndPayTT;
using Humanizer;
using PelriTia.Views.Tickets;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Networking;
using Location = Passenger.LocalLibrary.Location;

namespace PelriTia.Views.Tickets;

public partial class BuyTicketsPage : ContentPage
{
    public BuyTicketsPage()
	{
        // Loads the page's XAML layout and assigns its named elements, so any code that uses those
        // elements must run after this call.
        InitializeComponent();
    }
}
