/*
 * Parameterless RegionPage constructor with an empty body, so it sets no binding context.
 */
using Microsoft.Maui.Controls;
using PelriTia.ViewModels;

namespace PelriTia.Views.Region;

public partial class RegionPage : ContentPage
{
    public RegionPage()
    {
    }
}
