/*
 * Connects the fare calculator page's UI events to its view model. Whenever the binding context
 * changes, the date pickers are bound in code to paths under the view model's Form, and the return
 * picker's visibility follows Form.IsReturn. Page lifecycle events and tap or toggle events are
 * passed on to view model commands and awaited. Each handler first casts the binding context and
 * does nothing if it is not a FareCalculatorViewModel.
 */
using System;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.FareCalculator;

public partial class FareCalculatorPage : ContentPage
{
    /// <summary>
    /// Evaluated on each access, so it yields null when the binding context is missing or of
    /// another type.
    /// </summary>
    private FareCalculatorViewModel vm => BindingContext as FareCalculatorViewModel;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // The null-conditional calls skip a picker that does not exist yet. TwoWay makes a picked
        // date write back into Form.
        OutboundDate?.SetBinding(DatePicker.DateProperty, "Form.OutboundDate", BindingMode.TwoWay);
        OutboundDate?.SetBinding(DatePicker.MinimumDateProperty, "Form.MinOutboundDate");

        ReturnDate?.SetBinding(DatePicker.DateProperty, "Form.ReturnDate", BindingMode.TwoWay);
        ReturnDate?.SetBinding(DatePicker.MinimumDateProperty, "Form.MinReturnDate");
        // Hides the return date picker when Form.IsReturn is false.
        ReturnDate?.SetBinding(VisualElement.IsVisibleProperty, "Form.IsReturn");
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (vm is { } viewModel)
        {
            await viewModel.OnAppearingCommand.ExecuteAsync(default);
        }
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();

        if (vm is { } viewModel)
        {
            await viewModel.OnDisappearingCommand.ExecuteAsync(default);
        }
    }

    private async void OnToggleTrip()
    {
        if (vm is { } viewModel)
        {
            if (viewModel.Form is { } form)
            {
                // The flag is set on Form before the command runs, so Form already holds the new
                // value when the command runs. If Form is null, only the command receives the
                // value.
                form.IsReturn = true;
            }

            await viewModel.SetIsReturnCommand.ExecuteAsync(true);
        }
    }

    private async void OnToggleTripReturn()
    {
        if (vm is { } viewModel)
        {
            if (viewModel.Form is { } form)
            {
                form.IsReturn = false;
            }

            await viewModel.SetIsReturnCommand.ExecuteAsync(false);
        }
    }

    private async void OnTripSwitch(object sender, ToggledEventArgs e)
    {
        if (vm is { } viewModel)
        {
            if (viewModel.Form is { } form)
            {
                // e.Value is the switch's new state, and both the form and the command receive it.
                form.IsReturn = e.Value;
            }

            await viewModel.SetIsReturnCommand.ExecuteAsync(e.Value);
        }
    }

    private async void OnPassengerTapped(object sender, EventArgs e)
    {
        if (vm is { } viewModel)
        {
            await viewModel.OpenPopupPassengersCommand.ExecuteAsync(null);
        }
    }

    private async void OnOriginPickerTapped(object sender, EventArgs e)
    {
        if (vm is { } viewModel)
        {
            await viewModel.OpenPopupOriginZoneCommand.ExecuteAsync(null);
        }
    }

    private async void OnDestinationPickerTapped(object sender, EventArgs e)
    {
        if (vm is { } viewModel)
        {
            await viewModel.OpenPopupDestinationZoneCommand.ExecuteAsync(null);
        }
    }

    private async void OnSwitchTapped(object sender, EventArgs e)
    {
        // The property pattern requires a non-null Form with CanSwitch true; otherwise the tap is
        // ignored.
        if (vm is { Form.CanSwitch: true } viewModel)
        {
            await viewModel.SwitchCommand.ExecuteAsync(null);
        }
    }
}
