/*
 * Adds payment to the cart view model. A cart whose total is zero is settled through the
 * free-purchase call. Any other total gets a payment intent whose URL is opened for card or wallet
 * payment. A purchase analytics event is logged afterwards, and cart loading, the IsBusy guard and
 * Cart state come from CartViewModel.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Payment
{
    public class CheckoutViewModel : CartViewModel
    {
        public CheckoutViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Both commands share PayCommandAsync and differ only in the wallet flag.
            PayWithCardCommand = new AsyncRelayCommand(() => PayCommandAsync(false));
            PayWithWalletCommand = new AsyncRelayCommand(() => PayCommandAsync(true));
        }

        async Task PayCommandAsync(bool isWithWallet = false)
        {
            if (IsBusy)
            {
                return;
            }

            // A total of exactly 0 skips the payment provider; PayFree sets and clears IsBusy
            // itself.
            if (Cart.OrderTotal.Total == 0)
            {
                await PayFree();
            }
            else
            {
                try
                {
                    IsBusy = true;

                    // The intent's PaymentUrl is handed to the navigation service, which opens the
                    // wallet or card flow depending on the flag.
                    var paymentIntent = await dataManagementService.InitiatePayment();

                    if (isWithWallet)
                    {
                        await navigationService.PayWithWalletAsync(paymentIntent.PaymentOptions.PaymentUrl);
                    }
                    else
                    {
                        await navigationService.PayWithCardAsync(paymentIntent.PaymentOptions.PaymentUrl);
                    }
                }
                catch (Exception e)
                {
                    await HandleException(e, ErrorResources.PaymentNotComplete, ErrorResources.PaymentNotCompleteTitle, showMessage: false);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            // Runs after either branch, including when the payment call threw and was handled,
            // since nothing returns early. transaction_id is the current local time in ticks, and
            // coupon is null when the cart has no promo code.
            analyticsService.Log("purchase", new Dictionary<string, object>
            {
                    { "currency", Cart.OrderTotal.Currency },
                    { "value", Cart.OrderTotal.Total },
                    { "transaction_id" , DateTime.Now.Ticks.ToString()},
                    { "coupon" , Cart.PromoCode?.Applied.ToString()},
            });
        }

        async Task PayFree()
        {
            try
            {
                IsBusy = true;

                await dataManagementService.PayFree();

                // Broadcasts the ClearMyTicketsAndBookingsCache message to registered recipients
                // after the free payment succeeds and before returning to the root page.
                WeakReferenceMessenger.Default.Send<ClearMyTicketsAndBookingsCache>();

                await navigationService.GoToRootAsync();
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.PurchaseIncomplete, showMessage: false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public IAsyncRelayCommand PayWithCardCommand { get; }

        public IAsyncRelayCommand PayWithWalletCommand { get; }
    }
}
