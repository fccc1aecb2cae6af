using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

/// <summary>
/// Last step of a booking: the prices of the session's cart, a promo code, then confirm and pay,
/// or complete straight away when nothing is due.
/// </summary>
public partial class CartSummaryViewModel : BaseCreateBookingViewModel
{
	[ObservableProperty]
	CartPricingEntity pricing;

	[ObservableProperty]
	string promoCodeStr;

	/// <summary>
	/// Set once the booking is confirmed with an amount to pay; the pay buttons then replace the
	/// promo code and the confirm button.
	/// </summary>
	[ObservableProperty]
	bool hasPaymentOptions;

	public IAsyncRelayCommand ConfirmBookingCommand { get; }
	public IAsyncRelayCommand PayWithCardCommand { get; }
	public IAsyncRelayCommand PayWithWalletCommand { get; }

	public CartSummaryViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
	{
		ConfirmBookingCommand = new AsyncRelayCommand(ProceedCommandAsync);
		PayWithCardCommand = new AsyncRelayCommand(() => bookingService.PayWithCardAsync());
		PayWithWalletCommand = new AsyncRelayCommand(() => bookingService.PayWithWalletAsync());

		// A promo code applied or removed re-reads the cart, whose new prices show here.
		WeakReferenceMessenger.Default.Register<CartSummaryViewModel, BookingCartUpdatedMessage>(this, (r, m) => r.SetCart(m.Value));
		SetCart(bookingService.Cart);
	}

	void SetCart(CartSessionEntity? cart)
	{
		if (cart == null)
			return;
		Pricing = cart.Pricing;
		PromoCodeStr = cart.PromoCode?.Code;
	}

	internal override async Task ProceedCommandAsync()
	{
		try
		{
			if (IsBusy)
				return;

			IsBusy = true;

			var intent = await bookingService.BookingSessionConfirmAsync();
			if (intent.PaymentOptions != null)
			{
				HasPaymentOptions = true;
				return;
			}

			// Nothing is due, so the booking is completed without a payment.
			await bookingService.BookingSessionCompleteAsync();
			WeakReferenceMessenger.Default.Send(new ClearMyTicketsAndBookingsCache());
			WeakReferenceMessenger.Default.Send(new BookingCompletedMessage());
		}
		catch (Exception ex)
		{
			await HandleException(ex, ErrorResources.BookingNotConfirmed, ErrorResources.BookingNotConfirmedTitle, false);
		}
		finally
		{
			IsBusy = false;
		}
	}

	internal override Task OnAppearing() => Task.CompletedTask;

	internal override Task OnDisappearing() => Task.CompletedTask;
}
