namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsDetailPage : ContentPage
{
    /// <summary>
    /// The step by step detail of the route chosen on the results page.
    /// </summary>
    public JourneyPlannerResultsDetailPage(JourneyPlannerResultsDetailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
