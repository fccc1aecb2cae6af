/*
 * Content view with no logic beyond loading its XAML layout on construction.
 */
namespace PelriTia.Views._Templates;

public partial class IsGeneratingServiceDataTemplate : ContentView
{
    public IsGeneratingServiceDataTemplate()
    {
        InitializeComponent();
    }


}
