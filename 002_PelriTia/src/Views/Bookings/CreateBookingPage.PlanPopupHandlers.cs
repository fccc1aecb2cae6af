/*
 * Sets up the booking form page. The constructor hides the tab bar, binds the view model, sets a
 * generated transaction reference and sets the earliest allowed dates. Each navigation to the page
 * reloads the pickers and dates from the view model's form. One click handler fades in and opens
 * the plan popup, and another restyles the tapped button.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using PelriTia.Helpers;
using PelriTia.ViewModels;
using PelriTia.Views._Controls;

namespace PelriTia.Views.Bookings;

public partial class CreateBookingPage : ContentPage
{
	private readonly IServiceProvider _serviceProvider;
	
    public CreateBookingPage(CreateBookingViewModel viewModel, IServiceProvider serviceProvider)
	{
        Shell.SetTabBarIsVisible(this, false);

        this._serviceProvider = serviceProvider;
        BindingContext = viewModel;

		InitializeComponent();
		// Runs after InitializeComponent, since only then do the named controls exist.
		OutboundDate.MinimumDate = viewModel.Form.MinOutboundDate;
		ReturnDate.MinimumDate = viewModel.Form.MinOutboundDate;

		TransactionRef.Text = TransactionRefGenerator.Generate();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        var viewModel = BindingContext as CreateBookingViewModel;

		DepartureSearch.Picker.SelectedItem = viewModel.Form.Origin;
        DestinationSearch.Picker.SelectedItem = viewModel.Form.Destination;
        // An unset date falls back to the earliest outbound date, so the picker never starts
        // empty.
        OutboundDate.Date = viewModel.Form.OutboundDate ?? viewModel.Form.MinOutboundDate;
        ReturnDate.Date = viewModel.Form.ReturnDate ?? viewModel.Form.MinOutboundDate;
        // Here the return minimum comes from MinReturnDate, replacing the outbound minimum set in
        // the constructor.
        ReturnDate.MinimumDate = viewModel.Form.MinReturnDate;
    }

    async void You_Clicked(System.Object sender, System.EventArgs e)
    {
        AnimationHelper.FadeInForPopupForm();
        PlanPopup.IsVisible = true;
        // The popup is made visible first and Show is called only after a 300 ms wait.
        await LogicHelper.Delay(300);
        PlanPopup.Show();
    }

    void Received_Clicked(System.Object sender, System.EventArgs e)
    {
        // Expects the handler to be wired to a Button.
        var button = sender as Button;
        button.Text = "1/1 Passengers";
        button.FontAttributes = FontAttributes.Bold;
        // The cast expects the "Primary" and "White" app resources to hold Color values.
        button.BackgroundColor = (Color)Application.Current.Resources["Primary"];
        button.TextColor = (Color)Application.Current.Resources["White"];
    }
}
