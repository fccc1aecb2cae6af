/*
 * Drives an orders list page and an order details page. The list view model loads orders page by
 * page from the data service. It keeps the limit and offset reported by the server so it can
 * request the next page, and it clears the list when a page starts at offset zero. Selecting a
 * non-pending order navigates to the "Order" route and passes the item under the key "Item". The
 * details view model reads that key in ApplyQueryAttributes to set its Order, and it can also jump
 * to the MyTickets route.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PelriTia.Models;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Orders
{
    public class OrdersViewModel : BaseViewModel
    {
        public ObservableCollection<OrderItemViewModel> Items { get; set; } = new ObservableCollection<OrderItemViewModel>();

        public OrdersViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            RefreshItemsCommand = new AsyncRelayCommand(RefreshItemsCommandAsync);
            GetMoreItemsCommand = new AsyncRelayCommand(GetMoreItemsCommandAsync);
            ItemSelectedCommand = new AsyncRelayCommand<OrderItemViewModel>(ItemSelectedCommandAsync);
        }

        /// <summary>
        /// Both stay null until the first response, so the first request is sent with a null limit
        /// and offset.
        /// </summary>
        public int? Limit { get; set; } = null;

        public int? Offset { get; set; } = null;

        private async Task RefreshItemsCommandAsync()
        {
            // Clearing both makes the next load request the first page; if the service reports
            // offset zero, Items is then cleared.
            Limit = null;
            Offset = null;

            await GetMoreItemsCommandAsync();
        }

        public IAsyncRelayCommand RefreshItemsCommand { get; }
        public IAsyncRelayCommand GetMoreItemsCommand { get; }
        public IAsyncRelayCommand<OrderItemViewModel> ItemSelectedCommand { get; }
        private async Task ItemSelectedCommandAsync(OrderItemViewModel item)
        {
            // Orders whose Pending is true are not opened. The "Item" key matches the one
            // OrderDetailsViewModel.ApplyQueryAttributes reads.
            if (item is not null && item.Pending != true)
            {
                await navigationService.GoToAsync("Order", new Dictionary<string, object>()
                {
                    { "Item", item }
                }, true);
            }
        }

        public async Task GetMoreItemsCommandAsync()
        {
            // A second call made while a load runs returns at once without loading anything.
            if (IsBusy) return;
            try
            {
                IsBusy = true;

                // The next offset is the last offset plus the last limit; for example, Limit 20
                // and Offset 40 request offset 60. If either value is null, null is sent.
                var result = await dataManagementService.GetMyOrdersAsync(Limit, (Offset.HasValue && Limit.HasValue) ? (Offset.Value + Limit.Value) : null);

                Limit = result.Meta.Limit;
                Offset = result.Meta.Offset;

                // Collection changes run on the main thread. The returned task is not awaited, so
                // the finally block can run before the items are added.
                _ = MainThread.InvokeOnMainThreadAsync(() =>
                {
                    if (Offset == 0)
                        Items.Clear();
                    
                    result.Objects.ForEach(o =>
                    {
                        Items.Add(o);
                    });
                });
            }
            catch (Exception)
            {
                // Any exception from the load or from reading result.Meta shows the no-orders
                // message instead.
                await DisplayErrorMessage(AppResources.NoOrders, AppResources.NoOrdersWarning);
            }
            finally
            {
                IsBusy = false;
                // Both flags are reset after every attempt, whether it succeeded or failed.
                IsRefreshing = false;
            }
        }

        internal override async Task OnAppearing()
        {
            // The refresh runs on a thread-pool thread and is not awaited, so appearing does not
            // wait for the load.
            Task.Run(() => RefreshItemsCommandAsync());
        }

        internal override Task OnDisappearing()
        {
            return Task.CompletedTask;
        }
    }

    public partial class OrderDetailsViewModel : BaseViewModel, IQueryAttributable
    {
        [ObservableProperty]
        private OrderItemViewModel order = new();

        public OrderDetailsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            GotoMyTicketsCommand = new AsyncRelayCommand(GotoMyTicketsCommandAsync);
        }

        public IAsyncRelayCommand GotoMyTicketsCommand { get; }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing key, or a value that is not an OrderItemViewModel, leaves Order unchanged.
            if (query.TryGetValue("Item", out var orderObj))
            {
                var item = orderObj as OrderItemViewModel;
                if (item is not null)
                {
                    Order = item;
                }
            }
        }

        public async Task GotoMyTicketsCommandAsync()
        {
            // The "///" prefix makes this an absolute Shell route rather than a push onto the
            // current navigation stack.
            await navigationService.GoToAsync("///MyTickets", true);
        }

        internal override Task OnAppearing()
        {
            return Task.CompletedTask;
        }

        internal override Task OnDisappearing()
        {
            return Task.CompletedTask;
        }
    }
}
