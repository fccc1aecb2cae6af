namespace PelriTia.Views.Bookings;

/// <summary>
/// Departures of one direction of a booking search, to choose from.
/// </summary>
public partial class DeparturesPage : ContentPage
{
	public DeparturesPage(DeparturesViewModel vm) : this((BaseCreateBookingViewModel)vm)
	{
	}

	protected DeparturesPage(BaseCreateBookingViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
