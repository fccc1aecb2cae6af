/*
 * Reusable content view whose constructor just loads its XAML-declared layout.
 */
namespace PelriTia.Views._Templates;

public partial class EnvironmentTemplate : ContentView
{
    public EnvironmentTemplate()
    {
        InitializeComponent();
    }

}
