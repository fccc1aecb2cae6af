namespace PelriTia.Views._Templates;

/// <summary>
/// Home's carousel of the trips active now; HomePage binds Carousel and GradientColumn to its
/// view model's ActiveTickets.
/// </summary>
public partial class ActiveTicketsCarousel : ContentView
{
    public ActiveTicketsCarousel()
    {
        InitializeComponent();
    }
}
