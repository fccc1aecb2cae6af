/*
 * Builds the checkout address for the embedded payment page from the navigation query, and turns
 * the page's redirect callbacks into messenger broadcasts, going back only on cancel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Views.Payment
{
    public partial class EmbeddedPaymentViewModel : BaseViewModel, IQueryAttributable
    {
        [ObservableProperty]
        string url;

        public EmbeddedPaymentViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public void ApplyQueryAttributes(IDictionary<string, object?> query)
        {
            if (query.ContainsKey("Url"))
            {
                // Appends the redirect hosts the page watches for, so pay.example/checkout becomes
                // pay.example/checkout?success_url=... and so on; a query without the key leaves
                // Url as it was.
                Url = (string)query["Url"] + "?success_url=https://success.payments.example&cancel_url=https://cancel.payments.example";
            }
        }

        internal void Success()
        {
            WeakReferenceMessenger.Default.Send(new PaymentSuccessMessage());
        }

        internal async Task Cancelled()
        {
            WeakReferenceMessenger.Default.Send(new PaymentCancelledMessage());
            // The cancel message goes out before the page is left.
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// No work is done on appearing or disappearing.
        /// </summary>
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
