/*
 * Part of the journey planner page that returns the given view model itself as its binding source.
 */
using CommunityToolkit.Maui.Views;
using PelriTia.Services;
using SkiaSharp;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerPage : ContentPage
{
    private static object GetBindingSource(JourneyPlannerViewModel viewModel) => viewModel;
}
