/*
 * Backs the cart page. It loads the cart when the page appears and offers commands to change
 * quantities, delete lines, apply or remove a promo code, and start checkout. Each editing command
 * shares the base IsBusy flag, so only one cart update runs at a time. Each one replaces Cart with
 * the model the data service returns. Setting Cart triggers OnCartChanged, which rebuilds the
 * bound Items collection on the main thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Account;
using System.Collections.ObjectModel;

namespace PelriTia.Views.Payment
{
    public partial class CartViewModel : BaseViewModel
    {
        [ObservableProperty]
        private CartModel cart;
        public ObservableCollection<CartDetailEnitity> Items { get; set; } = new ObservableCollection<CartDetailEnitity>();
        /// <summary>
        /// Set true only after the cart load started in OnAppearing has finished, and reset in
        /// OnDisappearing; QuantityChangedCommand ignores input while it is false.
        /// </summary>
        public bool IsReady;

        public IAsyncRelayCommand GoToTicketsCommand { get; }
        public IAsyncRelayCommand<string> ApplyPromocodeCommand { get; }
        public IAsyncRelayCommand RemovePromocodeCommand { get; }
        public IAsyncRelayCommand<int> DeleteItemCommand { get; }
        public IAsyncRelayCommand<CartDetailEnitity> QuantityChangedCommand { get; }
        public IAsyncRelayCommand CheckoutCommand { get; }

        public CartViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            GoToTicketsCommand = new AsyncRelayCommand(GoToTicketsCommandAsync);
            ApplyPromocodeCommand = new AsyncRelayCommand<string>(ApplyPromocodeCommandAsync);
            RemovePromocodeCommand = new AsyncRelayCommand(RemovePromocodeCommandAsync);
            DeleteItemCommand = new AsyncRelayCommand<int>(DeleteItemCommandAsync);
            QuantityChangedCommand = new AsyncRelayCommand<CartDetailEnitity>(QuantityChangedCommandAsync);
            CheckoutCommand = new AsyncRelayCommand(CheckoutCommandAsync);
        }

        /// <summary>
        /// Before navigating to the Checkout route, requires the signed-in user's basic profile,
        /// asking for the profile image only when the configuration option does not disable it.
        /// </summary>
        async Task CheckoutCommandAsync()
        {
            // Security check as we are already handling this for redirection of login
            if (authenticationService.User?.HasBasicInfo(!ConfigurationService.OPTION_DISABLE_PROFILE_IMAGE) == false)
            {
                // With no user, the null-conditional yields null and null == false is false, so
                // the check is skipped; only an explicit false opens this popup.
                var popupRes = await popupService.ShowPopupAsync<EnsureProfileViewModel, bool>(Shell.Current, IStyleService.DefaultPopupOptions);

                // A null popup result and a false one both fall into the error branch and stop
                // checkout.
                if (popupRes?.Result == true)
                {
                }
                else
                {
                    await DisplayErrorMessage(ErrorResources.ProfileNotCompleteTitle, ErrorResources.ProfileNotComplete);

                    return;
                }
            }

            // Set before navigating so the route to open after payment is already in place when
            // the checkout flow runs.
            navigationService.RedirectRouteAfterPaying = "///MyTickets";

            await navigationService.GoToAsync("Checkout");
        }

        async Task QuantityChangedCommandAsync(CartDetailEnitity item)
        {
            // A null item is ignored, and IsReady blocks updates until the first load after
            // appearing completes and again once the page has disappeared.
            if (IsBusy || item == null || !IsReady)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // Sends the fare id with the edited quantity; the returned cart replaces Cart and
                // so rebuilds Items.
                Cart = await dataManagementService.UpdateCart(item.Fare.Id, item.Quantity);
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.CannotUpdateCart, ErrorResources.CannotUpdateCartTitle, showMessage: false);

                // Reloads the cart after a failed update so Items are rebuilt from the service's
                // cart instead of keeping the edited quantity.
                await GetCart();
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task DeleteItemCommandAsync(int arg)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // arg is passed to RemoveFromCart as given; if the call throws, the assignment
                // never happens and Cart keeps its previous value.
                Cart = await dataManagementService.RemoveFromCart(arg);
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.CannotUpdateCart, ErrorResources.CannotUpdateCartTitle, showMessage: false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task RemovePromocodeCommandAsync()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                Cart = await dataManagementService.RemovePromoCodeToCart();
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.PromocodeMessage, ErrorResources.PromocodeTitle, showMessage: false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ApplyPromocodeCommandAsync(string arg)
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // The promo code string goes to the service unchecked; on failure Cart is left as
                // it was.
                Cart = await dataManagementService.ApplyPromoCodeToCart(arg);
            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.PromocodeMessage, ErrorResources.PromocodeTitle, showMessage: false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task GoToTicketsCommandAsync()
        {
            await navigationService.GoToAsync("///BuyTickets");
        }

        internal override async Task OnAppearing()
        {
            // The load runs on a thread-pool task that is not awaited, so OnAppearing returns at
            // once; IsReady turns true after GetCart finishes, including when the load failed and
            // was handled.
            _ = Task.Run(async () =>
            {
                await GetCart();

                IsReady = true;
            });
        }

        private async Task GetCart()
        {
            try
            {
                Cart = await dataManagementService.GetCart();
            }
            catch (Exception e)
            {
                // On failure Cart keeps its previous value.
                await HandleException(e, ErrorResources.Error, showMessage: false);
            }
        }

        internal override async Task OnDisappearing()
        {
            IsReady = false;

            await Task.CompletedTask;
        }

        /// <summary>
        /// Called by the toolkit-generated Cart setter when the value changes. The rebuild is
        /// marshalled to the main thread because Cart may be set from the background task started
        /// in OnAppearing. A null cart or null Details leaves Items empty.
        /// </summary>
        partial void OnCartChanged(CartModel value)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Items.Clear();

                if (value?.Details != null)
                {
                    foreach (var item in value.Details)
                    {
                        Items.Add(item);
                    }
                }
            });
        }
    }
}
