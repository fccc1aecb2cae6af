/*
 * Gives the page a parameterless constructor that builds its XAML-declared layout.
 */
using Microsoft.Maui.Controls;
using PelriTia.Controls;
using PelriTia.Resources.StringResources;
using PelriTia.Views.Stops;
using CommunityToolkit.Maui.Behaviors;
using MibeNo.DMSData.DMSModels;
using Microsoft.Maui.Graphics;
using SkiaSharp.Extended.UI.Controls;
using PelriTia.Views.Shared;

namespace PelriTia.Views.Tickets;

public partial class MTicketPage : ContentPage
{	
	public MTicketPage()
	{
		// Loads the page's XAML layout; named elements stay null until this call.
		InitializeComponent();
	}
}
