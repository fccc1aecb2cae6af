using PelriTia.Views.Home;

namespace PelriTia.Views._Templates;

public partial class NewsFeed : ContentView
{
    /// <summary>
    /// Visibility and items bind to HomeViewModel.NewsFeed.Objects, so BindingContext must be a
    /// HomeViewModel.
    /// </summary>
    public NewsFeed()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The feed's own link, run by a tap on its title; the page sets them under Button's
    /// properties.
    /// </summary>
    public System.Windows.Input.ICommand Command => (System.Windows.Input.ICommand)GetValue(Button.CommandProperty);
    public object CommandParameter => GetValue(Button.CommandParameterProperty);
}
