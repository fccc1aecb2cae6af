/*
 * Watches the payment web view's navigations and tells the view model when the browser heads to
 * the success or cancel redirect host.
 */
using System;

namespace PelriTia.Views.Payment
{
    public partial class EmbeddedPaymentPage : ContentPage
    {
        EmbeddedPaymentViewModel ViewModel;

        public EmbeddedPaymentPage(EmbeddedPaymentViewModel vm)
        {
            InitializeComponent();
            BindingContext = ViewModel = vm;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (IsRedirectTo(e.Url, "success.payments.example"))
            {
                ViewModel.Success();
            }

            if (IsRedirectTo(e.Url, "cancel.payments.example"))
            {
                ViewModel.Cancelled();
            }
        }

        private static bool IsRedirectTo(string url, string host)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && uri.Scheme == Uri.UriSchemeHttps
                && string.Equals(uri.Host, host, StringComparison.OrdinalIgnoreCase);
        }
    }
}
