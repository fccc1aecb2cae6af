namespace PelriTia.Views.Tickets;

public partial class ETicketPage : ContentPage
{
	/// <summary>
	/// Receives the view model by constructor injection rather than creating it.
	/// </summary>
	public ETicketPage(ETicketViewModel viewModel)
	{
		InitializeComponent();
		
		// Set after InitializeComponent so the bindings it builds in code resolve against this view model.
		BindingContext = viewModel;
	}
}
