/*
 * Builds in code the visual tree for one bound group item. The item supplies Image, Name,
 * Description, Status, JoinOptions and Id. The tree has a header with image and texts, a colored
 * status badge, and action rows whose visibility triggers read Status and JoinOptions. Every
 * command binding uses the element found as "CurrentPage" as its source, so taps, the entry's
 * return key and the button reach that page's BindingContext with the item's Id as parameter.
 * Resource lookups throw when a key is missing, so a bad key fails while the card is being built.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;
using INameScope = Microsoft.Maui.Controls.Internals.INameScope;
using NameScope = Microsoft.Maui.Controls.Internals.NameScope;

namespace PelriTia.Views.Tickets {
	public partial class GroupTicketsPage : global::Microsoft.Maui.Controls.ContentPage {
		private sealed partial class GroupCardTemplate {
			internal object LoadDataTemplate() {
				// FindName throws KeyNotFoundException when no scope has "CurrentPage". The result
				// is the source for all "BindingContext.*" paths below, which therefore read the
				// page's context rather than the item's.
				object currentPage = FindName("CurrentPage");

				var container = new Grid { Margin = new Thickness(15, 15, 15, 0) };
				// Each card gets its own scope, so registering "Code" and "CodeRequired" once per
				// card does not collide between cards.
				var nameScope = new NameScope();
				NameScope.SetNameScope(container, nameScope);

				var border = new Border { StrokeThickness = 1 };
				border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

				var body = new VerticalStackLayout { Spacing = 0 };

				var header = new Grid { Margin = new Thickness(20), ColumnSpacing = 20 };
				header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
				header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

				var groupImage = new Image {
					VerticalOptions = LayoutOptions.Start,
					WidthRequest = 60,
					HeightRequest = 60,
					Aspect = Aspect.AspectFit
				};
				Grid.SetColumn(groupImage, 0);
				groupImage.SetBinding(Image.SourceProperty, new Binding("Image", converter: (IValueConverter)FindResource("EnsureHttpConverter")));
				header.Children.Add(groupImage);

				var details = new VerticalStackLayout { Spacing = 20, VerticalOptions = LayoutOptions.Center };
				Grid.SetColumn(details, 1);

				var texts = new VerticalStackLayout { Spacing = 5 };
				var nameLabel = new Label { StyleClass = new List<string> { "ListTitle" } };
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
				texts.Children.Add(nameLabel);
				var descriptionLabel = new Label { StyleClass = new List<string> { "ListText" } };
				descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
				texts.Children.Add(descriptionLabel);
				details.Children.Add(texts);

				var statusBorder = new Border { StyleClass = new List<string> { "TicketStatus" } };
				// Peru is the default. The four triggers override it only for their status values,
				// so any other Status keeps Peru.
				statusBorder.SetValue(VisualElement.BackgroundColorProperty, Colors.Peru);
				statusBorder.Triggers.Add(StatusTrigger(typeof(Border), "NotInGroup", VisualElement.BackgroundColorProperty, FindResource("ColorInfo")));
				statusBorder.Triggers.Add(StatusTrigger(typeof(Border), "Requested", VisualElement.BackgroundColorProperty, FindResource("ColorWarning")));
				statusBorder.Triggers.Add(StatusTrigger(typeof(Border), "Confirmed", VisualElement.BackgroundColorProperty, FindResource("ColorSuccess")));
				statusBorder.Triggers.Add(StatusTrigger(typeof(Border), "Refused", VisualElement.BackgroundColorProperty, FindResource("ColorDanger")));

				var statusLabel = new Label { StyleClass = new List<string> { "TicketStatus" } };
				// The raw Status is shown unless one of the four triggers below replaces it with a
				// localized string.
				statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
				statusLabel.Triggers.Add(StatusTrigger(typeof(Label), "NotInGroup", Label.TextProperty, AppResources.GroupStatusNotInGroup));
				statusLabel.Triggers.Add(StatusTrigger(typeof(Label), "Requested", Label.TextProperty, AppResources.GroupStatusRequested));
				statusLabel.Triggers.Add(StatusTrigger(typeof(Label), "Confirmed", Label.TextProperty, AppResources.GroupStatusConfirmed));
				statusLabel.Triggers.Add(StatusTrigger(typeof(Label), "Refused", Label.TextProperty, AppResources.GroupStatusRefused));
				statusBorder.Content = statusLabel;
				details.Children.Add(statusBorder);

				header.Children.Add(details);
				body.Children.Add(header);
				body.Children.Add(Separator());

				// Hidden by default. The trigger shows it only while Status equals "Confirmed",
				// and the setter reverts when Status changes away.
				var seeTickets = new VerticalStackLayout { Padding = new Thickness(15), IsVisible = false };
				seeTickets.Triggers.Add(StatusTrigger(typeof(VerticalStackLayout), "Confirmed", VisualElement.IsVisibleProperty, true));
				var seeTicketsTap = new TapGestureRecognizer();
				seeTicketsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewTicketCommand", source: currentPage));
				seeTicketsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
				seeTickets.GestureRecognizers.Add(seeTicketsTap);
				var seeTicketsRow = new HorizontalStackLayout { Spacing = 10, HorizontalOptions = LayoutOptions.Center };
				seeTicketsRow.Children.Add(ActionLabel(AppResources.GroupSeeTickets));
				seeTicketsRow.Children.Add(Icon("fas, angle-right"));
				seeTickets.Children.Add(seeTicketsRow);
				body.Children.Add(seeTickets);

				var requestAccess = new VerticalStackLayout { Padding = new Thickness(15), IsVisible = false };
				// A MultiTrigger needs both conditions at once: request joining enabled and Status
				// "NotInGroup". The "False" fallback keeps the first condition unmet when the
				// JoinOptions.Request path cannot be resolved.
				requestAccess.Triggers.Add(VisibleWhen(
					Condition("JoinOptions.Request", "True", "False"),
					Condition("Status", "NotInGroup")));
				var requestAccessTap = new TapGestureRecognizer();
				requestAccessTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RequestAccessCommand", source: currentPage));
				requestAccessTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
				requestAccess.GestureRecognizers.Add(requestAccessTap);
				var requestAccessRow = new HorizontalStackLayout { Spacing = 10, HorizontalOptions = LayoutOptions.Center };
				requestAccessRow.Children.Add(Icon("fas, plus"));
				requestAccessRow.Children.Add(ActionLabel(AppResources.GroupRequestAccess));
				requestAccess.Children.Add(requestAccessRow);
				body.Children.Add(requestAccess);

				body.Children.Add(Separator());

				var codeSection = new VerticalStackLayout { Padding = new Thickness(15), IsVisible = false };
				// The two separate MultiTriggers act as an OR. The code row shows when code
				// joining is enabled and Status is either "NotInGroup" or "Requested".
				codeSection.Triggers.Add(VisibleWhen(
					Condition("JoinOptions.Code", "True", "False"),
					Condition("Status", "NotInGroup")));
				codeSection.Triggers.Add(VisibleWhen(
					Condition("JoinOptions.Code", "True", "False"),
					Condition("Status", "Requested")));

				var codeRow = new HorizontalStackLayout { Spacing = 10 };

				var codeEntry = new Entry {
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Placeholder = AppResources.GroupPlaceholderEntryCode
				};
				((INameScope)nameScope).RegisterName("Code", codeEntry);
				// StyleId is only filled when nothing set it before, and it takes the registered
				// name.
				if (codeEntry.StyleId == null) {
					codeEntry.StyleId = "Code";
				}
				// OneWayToSource writes typed text into the page context's Code and never reads it
				// back. Every card's entry writes into that same property.
				codeEntry.SetBinding(Entry.TextProperty, new Binding("BindingContext.Code", BindingMode.OneWayToSource, source: currentPage));
				codeEntry.ReturnType = ReturnType.Next;
				// Pressing return runs the same command as the button, with the same item Id.
				codeEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("BindingContext.RequestAccessByCodeCommand", source: currentPage));
				codeEntry.SetBinding(Entry.ReturnCommandParameterProperty, new Binding("Id"));
				codeEntry.StyleClass = new List<string> { "FormControl" };
				codeEntry.Margin = new Thickness(0);

				// Validity is recomputed when the entry loses focus. For example, "A" is invalid
				// and "AB" is valid under MinimumLength 2.
				var codeRequired = new TextValidationBehavior {
					Flags = ValidationFlags.ValidateOnUnfocusing,
					MinimumLength = 2
				};
				((INameScope)nameScope).RegisterName("CodeRequired", codeRequired);
				codeEntry.Behaviors.Add(codeRequired);
				codeRow.Children.Add(codeEntry);

				var codeButton = new Button {
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Text = AppResources.GroupPlaceholderEntryCodeButton
				};
				codeButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.RequestAccessByCodeCommand", source: currentPage));
				codeButton.SetBinding(Button.CommandParameterProperty, new Binding("Id"));
				// The button's enabled state follows the behavior's IsValid, so it changes only
				// after validation runs on unfocus.
				codeButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsValid", source: codeRequired));
				codeRow.Children.Add(codeButton);

				codeSection.Children.Add(codeRow);
				body.Children.Add(codeSection);

				border.Content = body;
				container.Children.Add(border);
				return container;
			}

			private object FindName(string name) {
				// Scopes are searched in this order, null scopes are skipped through ?., and the
				// first non-null match wins.
				foreach (INameScope scope in new INameScope[] { _scope24, _scope23, pageScope }) {
					object found = scope?.FindByName(name);
					if (found != null) {
						return found;
					}
				}
				throw new KeyNotFoundException(name);
			}

			/// <summary>
			/// Resources of the parent elements are checked first, then the application's. A missing
			/// key throws KeyNotFoundException, so every key used here must exist somewhere.
			/// </summary>
			private object FindResource(string key) {
				foreach (object parent in parentValues) {
					// Parents that are not VisualElements are skipped, and the first parent
					// holding the key wins over later ones and over the application.
					if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value)) {
						return value;
					}
				}
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
					return appValue;
				}
				throw new KeyNotFoundException(key);
			}

			private BoxView Separator() {
				var separator = new BoxView { HeightRequest = 1 };
				// Uses the same color resource as the card's border stroke.
				separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));
				return separator;
			}

			private Image Icon(string glyph) {
				var icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
				// The path "." with the glyph string as source hands that string itself to
				// FontAwesomeConverter, with the ColorPrimary resource as the converter parameter.
				icon.SetBinding(Image.SourceProperty, new Binding(".",
					converter: (IValueConverter)FindResource("FontAwesomeConverter"),
					converterParameter: FindResource("ColorPrimary"),
					source: glyph));
				return icon;
			}

			private static Label ActionLabel(string text) {
				// Used for the text of the "see tickets" and "request access" rows; its look comes
				// from the listed style classes.
				return new Label {
					Text = text,
					StyleClass = new List<string> { "Primary", "Bold", "Uppercase" },
					CharacterSpacing = 1,
					VerticalOptions = LayoutOptions.Center
				};
			}

			private static DataTrigger StatusTrigger(Type targetType, string status, BindableProperty property, object value) {
				// The trigger compares the bound Status to the given string. While they match, the
				// setter applies, and it is undone once they stop matching.
				var trigger = new DataTrigger(targetType) { Binding = new Binding("Status"), Value = status };
				trigger.Setters.Add(new Setter { Property = property, Value = value });
				return trigger;
			}

			private static BindingCondition Condition(string path, object value, object fallbackValue = null) {
				var binding = new Binding(path);
				// Without a fallback, an unresolvable path leaves the binding's default in place.
				// That is the case for the Status conditions, which pass none.
				if (fallbackValue != null) {
					binding.FallbackValue = fallbackValue;
				}
				return new BindingCondition { Binding = binding, Value = value };
			}

			private static MultiTrigger VisibleWhen(params BindingCondition[] conditions) {
				// The target type is fixed, so these triggers fit only VerticalStackLayout
				// elements, which is all this template attaches them to.
				var trigger = new MultiTrigger(typeof(VerticalStackLayout));
				foreach (BindingCondition condition in conditions) {
					trigger.Conditions.Add(condition);
				}
				// The setter applies only while every added condition holds. Otherwise IsVisible
				// returns to the element's own false.
				trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				return trigger;
			}
		}
	}
}
