/*
 * Builds the journey planner form in code and wires each control to the page's view model through
 * bindings and commands. CreateJourneyForm adds the page lifecycle behaviors, then places the
 * origin and destination fields, a swap button, two true/false choice pairs, the date and time
 * pickers and a plan button in one vertical stack. The helpers take binding paths relative to the
 * view model, so they expect BindingContext to be a JourneyPlannerViewModel whose Form holds
 * Origin, Destination and the two choice values. Date and Time are existing members of the page
 * that are bound and placed here.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;

namespace PelriTia.Views.JourneyPlanner
{
    public partial class JourneyPlannerPage : ContentPage
    {
        private View CreateJourneyForm()
        {
            // Each call adds new behaviors to the page, so the lifecycle commands fire once per
            // behavior added.
            Behaviors.Add(CreatePageEventBehavior(nameof(Appearing), nameof(JourneyPlannerViewModel.OnAppearingCommand)));
            Behaviors.Add(CreatePageEventBehavior(nameof(Disappearing), nameof(JourneyPlannerViewModel.OnDisappearingCommand)));

            var origin = CreateLocationField(
                "Form.Origin",
                nameof(JourneyPlannerViewModel.OpenPopupOriginCommand),
                form => form.Origin = null);

            var switchButton = new Button { Text = "⇅" };
            switchButton.SetBinding(Button.CommandProperty, nameof(JourneyPlannerViewModel.SwitchOriginAndDestinationCommand));

            var destination = CreateLocationField(
                "Form.Destination",
                nameof(JourneyPlannerViewModel.OpenPopupDestinationCommand),
                form => form.Destination = null);

            var transitRoutingPreference = CreateChoicePair(
                "Form.TransitRoutingPreferenceValue",
                nameof(JourneyPlannerViewModel.SetTransitRoutingPreferenceValueCommand));

            var departArrival = CreateChoicePair(
                "Form.DepartArrivalValue",
                nameof(JourneyPlannerViewModel.SetDepartArrivalValueCommand));

            // TwoWay lets a picked date or time flow back into the form, while MinimumDate only
            // follows Form.MinDate.
            Date.SetBinding(DatePicker.DateProperty, new Binding("Form.Date", BindingMode.TwoWay));
            Date.SetBinding(DatePicker.MinimumDateProperty, "Form.MinDate");
            Time.SetBinding(TimePicker.TimeProperty, new Binding("Form.Time", BindingMode.TwoWay));

            var planJourneyButton = new Button();
            planJourneyButton.SetBinding(Button.CommandProperty, nameof(JourneyPlannerViewModel.PlanJourneyCommand));

            var layout = new VerticalStackLayout();
            layout.Add(origin);
            layout.Add(switchButton);
            layout.Add(destination);
            layout.Add(transitRoutingPreference);
            layout.Add(departArrival);
            layout.Add(Date);
            layout.Add(Time);
            layout.Add(planJourneyButton);
            return layout;
        }

        private EventToCommandBehavior CreatePageEventBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            // A behavior does not pick up the page's BindingContext by itself, so it is bound to
            // it here; without this, the command path on the next line would have nothing to
            // resolve against.
            behavior.SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            return behavior;
        }

        private View CreateLocationField(string locationPath, string openPopupCommandPath, Action<PlanJourneyFormViewModel> clear)
        {
            var entry = new Entry();
            // The entry shows the location's description, so an empty location leaves the text
            // empty.
            entry.SetBinding(Entry.TextProperty, new Binding($"{locationPath}.description", BindingMode.TwoWay));

            var openPopup = new TapGestureRecognizer();
            openPopup.SetBinding(TapGestureRecognizer.CommandProperty, openPopupCommandPath);
            entry.GestureRecognizers.Add(openPopup);

            var clearButton = new Button { Text = "✕" };
            // The clear button is visible only while the location at locationPath, for example
            // Form.Origin, is not null.
            clearButton.SetBinding(IsVisibleProperty, new Binding(locationPath, converter: new IsNotNullConverter()));
            clearButton.Clicked += (_, _) =>
            {
                // If the context is not the expected view model or Form is null, the click does
                // nothing.
                if (BindingContext is JourneyPlannerViewModel viewModel && viewModel.Form is not null)
                {
                    clear(viewModel.Form);
                }
            };

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                },
            };
            grid.Add(entry, 0);
            grid.Add(clearButton, 1);
            return grid;
        }

        private static View CreateChoicePair(string valuePath, string commandPath)
        {
            var layout = new HorizontalStackLayout();
            // Produces two buttons, first for true and then for false.
            foreach (var choice in new[] { true, false })
            {
                var radioButton = new RadioButton { Value = choice };
                // The true button binds the value directly and the false button binds it through
                // InvertedBoolConverter, so a value of false checks the second button and unchecks
                // the first.
                radioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding(valuePath, converter: choice ? null : new InvertedBoolConverter()));

                // A tap passes that button's own value to the command, for example true for the
                // first button.
                var tap = new TapGestureRecognizer { CommandParameter = choice };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                radioButton.GestureRecognizers.Add(tap);

                layout.Add(radioButton);
            }
            return layout;
        }
    }
}
