namespace PelriTia.Views._Templates;

/// <summary>
/// Title view of the booking session pages: the page title over the time left to finish the
/// session. Its BindingContext is the page's view model.
/// </summary>
public partial class CountdownTemplate : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(CountdownTemplate), string.Empty);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public CountdownTemplate()
    {
        InitializeComponent();
    }
}
