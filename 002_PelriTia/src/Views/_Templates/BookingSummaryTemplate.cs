namespace PelriTia.Views._Templates;

/// <summary>
/// Card of one legacy booking in the confirm list; the page that lists the bookings fills its
/// content and hands it its view model's command.
/// </summary>
public class BookingSummaryTemplate : ContentView
{
    public static readonly BindableProperty ViewModelProperty =
        BindableProperty.Create(nameof(ViewModel), typeof(object), typeof(BookingSummaryTemplate));

    public object ViewModel
    {
        get => GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }
}
