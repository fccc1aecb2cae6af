using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Media;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Services;

public partial class BusStopDeparturesPage : ContentPage
{
	/// <summary>
	/// Sets no BindingContext, yet every binding and the Appearing/Disappearing commands expect a
	/// BusStopDeparturesViewModel.
	/// </summary>
	public BusStopDeparturesPage()
	{
		InitializeComponent();
	}
}
