/*
 * Reusable feed view: the code-behind loads its XAML and adds two bindable properties, Command and
 * CommandParameter, which a page binds on each instance.
 */
using PelriTia.Views.Home;

namespace PelriTia.Views._Templates;

public partial class NewsFeed : ContentView
{
    public NewsFeed()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Run with CommandParameter (the feed's own link) by a tap on the feed's title.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    /// <summary>
    /// Created with no default value, so Command stays null until a page binds or sets it.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(NewsFeed));

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NewsFeed));
}
