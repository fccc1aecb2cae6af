/*
 * Builds, in code, a small horizontal row that shows a vehicle's timing status as an icon, a
 * minutes count and a status word, each switched by data triggers on the Status value. The row
 * takes its binding context from VehicleInfo.TimingStatus on the popup's own context, so the
 * children's relative paths resolve against that timing object. StatusTrigger builds the triggers,
 * StatusIconBinding feeds icons through a converter, and FindStaticResource supplies colours and
 * the converter.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Services;

public partial class VehiclePage : Popup
{
	private View CreateTimingStatusView()
	{
		// Added to the row's resources without a key, so it acts as an implicit style for labels
		// inside the row and colours their text by status; NotAvailable has no trigger here.
		var statusLabelStyle = new Style(typeof(Label));
		statusLabelStyle.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.OnTime, Label.TextColorProperty, FindStaticResource("ColorSuccess")));
		statusLabelStyle.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.Late, Label.TextColorProperty, FindStaticResource("ColorDanger")));
		statusLabelStyle.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.Early, Label.TextColorProperty, FindStaticResource("ColorSuccess")));

		var resources = new ResourceDictionary();
		resources.Add(statusLabelStyle);

		var layout = new HorizontalStackLayout();
		layout.Resources = resources;
		layout.Spacing = 3;
		// Binding to the popup itself with a path through BindingContext makes the row follow
		// later changes to the popup's context.
		layout.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext.VehicleInfo.TimingStatus", source: this));

		var statusIcon = new Image
		{
			WidthRequest = 16,
			HeightRequest = 16
		};
		// A setter whose value is a Binding applies that binding. Its source is the icon string
		// and its path is ".", so the converter receives the string itself, with the colour passed
		// as the parameter.
		statusIcon.Triggers.Add(StatusTrigger(typeof(Image), BusTimingStatus.NotAvailable, Image.SourceProperty, StatusIconBinding("fas, ban", "ColorGrey")));
		statusIcon.Triggers.Add(StatusTrigger(typeof(Image), BusTimingStatus.OnTime, Image.SourceProperty, StatusIconBinding("fas, check", "ColorSuccess")));
		statusIcon.Triggers.Add(StatusTrigger(typeof(Image), BusTimingStatus.Late, Image.SourceProperty, StatusIconBinding("fas, exclamation-triangle", "ColorDanger")));
		statusIcon.Triggers.Add(StatusTrigger(typeof(Image), BusTimingStatus.Early, Image.SourceProperty, StatusIconBinding("fas, check", "ColorSuccess")));
		layout.Children.Add(statusIcon);

		var minutesLabel = new Label();
		minutesLabel.SetBinding(Label.TextProperty, new Binding(nameof(BusTimingsModel.Minutes), stringFormat: "{0} mins"));
		minutesLabel.LineBreakMode = LineBreakMode.NoWrap;
		minutesLabel.StyleClass = new List<string> { "Small" };
		// Hidden by default, so minutes appear only while the status is Late.
		minutesLabel.IsVisible = false;
		minutesLabel.VerticalTextAlignment = TextAlignment.Center;
		minutesLabel.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.Late, VisualElement.IsVisibleProperty, true));

		// When Late and Minutes equals 1, the text switches to the localized MinsStringFormat
		// instead of giving "1 mins".
		var singleMinuteTrigger = new MultiTrigger(typeof(Label));
		singleMinuteTrigger.Conditions.Add(new BindingCondition { Binding = new Binding(nameof(BusTimingsModel.Minutes)), Value = 1 });
		singleMinuteTrigger.Conditions.Add(new BindingCondition { Binding = new Binding(nameof(BusTimingsModel.Status)), Value = BusTimingStatus.Late });
		singleMinuteTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding(nameof(BusTimingsModel.Minutes), stringFormat: AppResources.MinsStringFormat) });
		singleMinuteTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
		minutesLabel.Triggers.Add(singleMinuteTrigger);
		layout.Children.Add(minutesLabel);

		var statusLabel = new Label();
		statusLabel.StyleClass = new List<string> { "Small" };
		statusLabel.LineBreakMode = LineBreakMode.NoWrap;
		statusLabel.VerticalTextAlignment = TextAlignment.Center;
		statusLabel.SetValue(Label.TextColorProperty, FindStaticResource("ColorGrey"));
		// OnTime and Early both read "On time"; with Late the word follows the minutes label,
		// giving for example "5 mins late".
		statusLabel.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.NotAvailable, Label.TextProperty, "Unavailable"));
		statusLabel.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.OnTime, Label.TextProperty, "On time"));
		statusLabel.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.Late, Label.TextProperty, "late"));
		statusLabel.Triggers.Add(StatusTrigger(typeof(Label), BusTimingStatus.Early, Label.TextProperty, "On time"));
		layout.Children.Add(statusLabel);

		return layout;
	}

	/// <summary>
	/// The setter applies while the bound Status equals the given status and is undone once it no
	/// longer matches.
	/// </summary>
	private static DataTrigger StatusTrigger(Type targetType, BusTimingStatus status, BindableProperty property, object value)
	{
		var trigger = new DataTrigger(targetType)
		{
			Binding = new Binding(nameof(BusTimingsModel.Status)),
			Value = status
		};
		trigger.Setters.Add(new Setter { Property = property, Value = value });
		return trigger;
	}

	private Binding StatusIconBinding(string icon, string colorKey)
	{
		return new Binding(".",
			converter: FindStaticResource("FontAwesomeConverter") as IValueConverter,
			converterParameter: FindStaticResource(colorKey),
			source: icon);
	}

	/// <summary>
	/// Looks in the popup's resources first, then the application's; it returns null when the key
	/// is in neither.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
