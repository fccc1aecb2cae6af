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

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(NewsFeed));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NewsFeed));

    /// <summary>The feed's own link, run by a tap on its title.</summary>
    public System.Windows.Input.ICommand Command => (System.Windows.Input.ICommand)GetValue(CommandProperty);
    public object CommandParameter => GetValue(CommandParameterProperty);
}
