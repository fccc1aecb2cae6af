/*
 * Code-behind for a reusable content view whose layout comes entirely from compiled XAML.
 */
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views._Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BookingSeatAvailability : ContentView
{
    public BookingSeatAvailability()
    {
        // Builds the XAML-declared children; without it the view stays empty.
        InitializeComponent();
    }
}
