/*
 * Builds the ticket page's bindings in code. The constructor first creates the named elements,
 * then binds them to an MTicketViewModel taken from the page's BindingContext. Page appear and
 * disappear events, and taps on the QR image and the terms view, become view-model commands.
 * Ticket data feeds the images, labels, banner visibility and fare colour.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;

using PelriTia.Models;
using PelriTia.ViewModels.Tickets;

namespace PelriTia.Views.Tickets;

public partial class MTicketPage : ContentPage
{
	public MTicketPage()
	{
		InitializeComponent();
		// Must follow InitializeComponent, because the named elements bound below do not exist
		// before it runs.
		ApplyBindings();
	}

	private void ApplyBindings()
	{
		EventToCommandBehavior appearing = new() { EventName = nameof(Appearing) };
		// Behaviors do not inherit the page's BindingContext, so it is bound to the page's own
		// context first; otherwise the command binding on the next line would have no source.
		appearing.SetBinding(BindingContextProperty, static (ContentPage p) => p.BindingContext, source: this);
		appearing.SetBinding(EventToCommandBehavior.CommandProperty, static (MTicketViewModel b) => b.OnAppearingCommand);
		Behaviors.Add(appearing);

		EventToCommandBehavior disappearing = new() { EventName = nameof(Disappearing) };
		disappearing.SetBinding(BindingContextProperty, static (ContentPage p) => p.BindingContext, source: this);
		disappearing.SetBinding(EventToCommandBehavior.CommandProperty, static (MTicketViewModel b) => b.OnDisappearingCommand);
		Behaviors.Add(disappearing);

		ImageProfile.SetBinding(Image.SourceProperty, static (MTicketViewModel b) => b.Ticket.User.Image.Base64);
		ImageProfile.SetBinding(IsVisibleProperty, static (MTicketViewModel b) => b.ShowProfileImage);

		QRImage.SetBinding(Image.SourceProperty, static (MTicketViewModel b) => b.Ticket.Barcode.Base64);
		TapGestureRecognizer qrTap = new();
		qrTap.SetBinding(TapGestureRecognizer.CommandProperty, static (MTicketViewModel b) => b.ShowQRCommand);
		QRImage.GestureRecognizers.Add(qrTap);

		TermsLabel.SetBinding(Label.TextProperty, static (MTicketViewModel b) => b.Ticket.Details.Terms);
		TapGestureRecognizer termsTap = new();
		termsTap.SetBinding(TapGestureRecognizer.CommandProperty, static (MTicketViewModel b) => b.ShowTermsCommand);
		// The tap is attached to TermsFlipView, not TermsLabel, so tapping anywhere on the flip
		// view runs ShowTermsCommand.
		TermsFlipView.GestureRecognizers.Add(termsTap);

		// These two bindings are complementary: when Banner equals CustomText, BannerBox shows and
		// CustomFareImage hides; for any other value the reverse holds.
		BannerBox.SetBinding(IsVisibleProperty, static (MTicketViewModel b) => b.Ticket.Details.Banner,
			converter: new IsEqualConverter(), converterParameter: TicketFareBannerType.CustomText);
		CustomFareImage.SetBinding(IsVisibleProperty, static (MTicketViewModel b) => b.Ticket.Details.Banner,
			converter: new IsNotEqualConverter(), converterParameter: TicketFareBannerType.CustomText);
		CustomFareImage.SetBinding(Image.SourceProperty, static (MTicketViewModel b) => b.Ticket.Details.Image.Base64);

		FareBadge.SetBinding(IsVisibleProperty, static (MTicketViewModel b) => b.Ticket.Details.HasTheme);
		// The fare panel's background follows the ticket's PrimaryColour.
		FareInfoStack.SetBinding(BackgroundColorProperty, static (MTicketViewModel b) => b.Ticket.Details.PrimaryColour);

		TicketNameLabel.SetBinding(Label.TextProperty, static (MTicketViewModel b) => b.Ticket.Details.Name);
		TicketFareLabel.SetBinding(Label.TextProperty, static (MTicketViewModel b) => b.Ticket.Details.Fare);
		TicketPriceLabel.SetBinding(Label.TextProperty, static (MTicketViewModel b) => b.Ticket.Details.Price);
	}
}
