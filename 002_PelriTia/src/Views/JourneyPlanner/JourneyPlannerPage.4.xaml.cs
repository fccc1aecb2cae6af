using CommunityToolkit.Maui.Views;
using PelriTia.Configuration;
using PelriTia.Services;
using PelriTia.ViewModels.Events;
using PelriTia.Views.CommonElements;
using SkiaSharp;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerPage : ContentPage
{
    /// <summary>
    /// Upcasts the view model to object so binding code receives it without depending on its
    /// concrete type.
    /// </summary>
    private static object GetBindingSource(JourneyPlannerViewModel viewModel) => viewModel;
}
