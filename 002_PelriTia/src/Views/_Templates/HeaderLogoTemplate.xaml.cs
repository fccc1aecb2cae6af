/*
 * Reusable content view; constructing it only loads the layout declared in XAML.
 */
namespace PelriTia.Views._Templates;

public partial class HeaderLogoTemplate : ContentView
{
    public HeaderLogoTemplate()
    {
        InitializeComponent();
    }
}
