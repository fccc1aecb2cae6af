/*
 * Builds the legacy booking page by resolving its view model from the injector and then linking
 * named controls to it in code. Each Bind call pairs a control property with a path that starts at
 * the page's BindingContext and passes the page itself, so every binding relies on the context set
 * first. Outbound inputs read Form, while return-trip inputs read ReturnForm.
 */
using PelriTia.Views._Controls;
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Views;
using Flurl.Util;
using PelriTia.ViewModels.Bookings;

namespace PelriTia.Views.Bookings;

public partial class CreateBookingLegacyPage : ContentPage
{
    public CreateBookingLegacyPage()
    {
        // This must run first: it creates the named controls such as SearchServiceInput that the
        // Bind calls below use.
        this.InitializeComponent();
        // The same resolved instance becomes both ViewModel and BindingContext. It is set before
        // any Bind call because their paths read through BindingContext.
        this.BindingContext = this.ViewModel = Injector.Resolve<CreateBookingLegacyViewModel>();

        this.SearchServiceInput.Bind(x => x.Destination, y => y.BindingContext.Form.Destination, this);
        this.SearchServiceInput.Bind(x => x.SwitchCommand, y => y.BindingContext.SwitchCommand, this);

        // Both destination inputs share SetIsReturnCommand and IsReturn, so a switch on either one
        // changes the same view-model state.
        this.SearchDestinationInput.Bind(x => x.SwitchCommand, y => y.BindingContext.SetIsReturnCommand, this);
        this.SearchDestinationInput.Bind(x => x.IsReturn, y => y.BindingContext.IsReturn, this);

        this.SearchDestinationInput_copy.Bind(x => x.SwitchCommand, y => y.BindingContext.SetIsReturnCommand, this);
        this.SearchDestinationInput_copy.Bind(x => x.IsReturn, y => y.BindingContext.IsReturn, this);

        // The return-date picker is visible only while IsReturn is true.
        this.PickerDateInput.Bind(x => x.IsVisible, y => y.BindingContext.IsReturn, this);
        this.PickerDateInput.Bind(x => x.SelectedDateTime, y => y.BindingContext.ReturnForm.Date, this);
        this.DateTimePickerInput.Bind(x => x.MinDate, y => y.BindingContext.Form.MinReturnDate, this);
        this.DateTimePickerInput_copy.Bind(x => x.SelectedDateTime, y => y.BindingContext.ReturnForm.Date, this);
        this.DateTimePickerInput_copy.Bind(x => x.SelectedDateTime, y => y.BindingContext.ReturnForm.Date, this);
        this.DateTimePickerInput_copy.Bind(x => x.SelectedDateTime, y => y.BindingContext.ReturnForm.Date, this);

        // The return service input gets the whole ReturnForm. Destination and SelectedItem both
        // track ReturnForm.Service, while SearchText follows that service's DisplayName.
        this.SearchServiceInput_copy.Bind(x => x.Form, y => y.BindingContext.ReturnForm, this);
        this.SearchServiceInput_copy.Bind(x => x.Destination, y => y.BindingContext.ReturnForm.Service, this);
        this.SearchServiceInput_copy.Bind(x => x.SelectedItem, y => y.BindingContext.ReturnForm.Service, this);
        this.SearchServiceInput_copy.Bind(x => x.SearchText, y => y.BindingContext.ReturnForm.Service.DisplayName, this);
        this.SearchServiceInput_copy.Bind(x => x.OpenPopupCommand, y => y.BindingContext.OpenPopupServiceCommand, this);

        this.SearchDestinationInput_copy1.Bind(x => x.Form, y => y.BindingContext.ReturnForm, this);
        this.SearchDestinationInput_copy1.Bind(x => x.Destination, y => y.BindingContext.ReturnForm.Origin, this);
        this.SearchDestinationInput_copy1.Bind(x => x.SelectedItem, y => y.BindingContext.ReturnForm.Origin, this);
        this.SearchDestinationInput_copy1.Bind(x => x.SearchText, y => y.BindingContext.ReturnForm.Origin.DisplayName, this);
        this.SearchDestinationInput_copy1.Bind(x => x.OpenPopupCommand, y => y.BindingContext.OpenPopupOriginCommand, this);

        this.SearchDestinationInput_copy2.Bind(x => x.Form, y => y.BindingContext.ReturnForm, this);
        this.SearchDestinationInput_copy2.Bind(x => x.Destination, y => y.BindingContext.ReturnForm.Destination, this);
        this.SearchDestinationInput_copy2.Bind(x => x.SelectedItem, y => y.BindingContext.ReturnForm.Destination, this);
        this.SearchDestinationInput_copy2.Bind(x => x.SearchText, y => y.BindingContext.ReturnForm.Destination.DisplayName, this);
        this.SearchDestinationInput_copy2.Bind(x => x.OpenPopupCommand, y => y.BindingContext.OpenPopupDestinationCommand, this);

        // The search button runs QueryTripsCommand on the view model.
        this.ButtonSearch.Bind(x => x.Command, y => y.BindingContext.QueryTripsCommand, this);
    }
}
