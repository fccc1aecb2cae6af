/*
 * Backs a ticket detail page: Shell navigation passes a TicketViewModel under the "Details" query
 * key, which sets the shown ticket and builds its fare list from it. Selecting a fare passes it to
 * AddTicketToCartOrPayFree unless the view model is busy. The terms command shows the given text
 * in a generic messaging popup. Appearing and disappearing do no work.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriTia.Views.Tickets
{
    public partial class TicketDetailViewModel : BaseViewModel, IQueryAttributable
    {
        [ObservableProperty]
        TicketViewModel details;
        [ObservableProperty]
        List<TicketViewModel> fares = new();
        #region EVENTS
        public IAsyncRelayCommand<string> ShowTermsCommand { get; }
        public IAsyncRelayCommand<TicketViewModel> ItemSelectedCommand { get; }
        #endregion

        #region CONSTRUCTOR
        public TicketDetailViewModel(IServiceProvider serviceProvider)
          : base(serviceProvider)
        {
            ShowTermsCommand = new AsyncRelayCommand<string>(ShowTermsCommandAsync);
            ItemSelectedCommand = new AsyncRelayCommand<TicketViewModel>(ItemSelectedCommandAsync);
        }
        #endregion

        #region EXECUTERS
        /// <summary>
        /// Ignores selections while busy or when no ticket is given, so a second tap during a
        /// pending operation starts nothing.
        /// </summary>
        private async Task ItemSelectedCommandAsync(TicketViewModel ticket)
        {
            // Busy status
            if (IsBusy || ticket == null)
                return;
            // Ticket Free or Pay
            await AddTicketToCartOrPayFree(ticket);
        }

        private async Task ShowTermsCommandAsync(string terms)
        {
            await popupService.ShowPopupAsync<GenericMessagingViewModel>(
                Shell.Current,
                IStyleService.DefaultPopupOptions,
                new Dictionary<string, object>
                {
                    { "Title", AppResources.TermsAndConditions },
                    { "Message", terms ?? "" },
                    { "Button", AppResources.Close }
                });
        }
        #endregion

        #region PROCESSORS
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing key, or a value that is not a TicketViewModel, leaves Details and Fares
            // unchanged.
            if (query.ContainsKey("Details"))
            {
                // Getting Parameters
                var details = query["Details"] as TicketViewModel;
                if (details != null)
                {
                    Details = details;
                    // Fares are derived from the same details object, so both always change
                    // together.
                    Fares = TicketViewModel.ConvertToFares(details);
                }
            }
        }

        internal override Task OnAppearing()
        {
            return Task.CompletedTask;
        }


        internal override Task OnDisappearing()
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
