using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Media;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Services;

public partial class BusStopDeparturesPage : ContentPage
{
	public BusStopDeparturesPage(BusStopDeparturesViewModel vm)
	{
		InitializeComponent();
		// The XAML's DepartureTemplate is empty; its rows are built in code.
		((DataTemplate)Resources["DepartureTemplate"]).LoadTemplate = LoadDepartureTemplate;
		BindingContext = vm;
	}
}
