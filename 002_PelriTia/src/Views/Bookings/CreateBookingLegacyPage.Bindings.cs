/*
 * Wires the page's Appearing and Disappearing events to view-model commands and binds the
 * Passengers entry's visibility and text, all built in code by InitializeBindings; every path
 * resolves against whatever object is set as the page's BindingContext.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Immutable;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace PelriTia.Views.Bookings
{
    public partial class CreateBookingLegacyPage : ContentPage
    {
        private void InitializeBindings()
        {
            var appearingBehavior = new EventToCommandBehavior { EventName = nameof(Appearing) };
            // Behaviors don't inherit the page's BindingContext, so it is bound to the page's own;
            // without this the command binding below would have no source.
            appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(CreateBookingLegacyViewModel.OnAppearingCommand));
            Behaviors.Add(appearingBehavior);

            var disappearingBehavior = new EventToCommandBehavior { EventName = nameof(Disappearing) };
            disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(CreateBookingLegacyViewModel.OnDisappearingCommand));
            Behaviors.Add(disappearingBehavior);

            // Hides the entry whenever AllowMultiplePassengers is false.
            Passengers.SetBinding(VisualElement.IsVisibleProperty, nameof(CreateBookingLegacyViewModel.AllowMultiplePassengers));
            // Entry.Text binds two-way by default, so typing writes back into Form.Passengers.
            Passengers.SetBinding(Entry.TextProperty, "Form.Passengers");
        }
    }
}
