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
}
