/*
 * Shows service update content bound to the injected view model, letting local and blank pages
 * load in place but opening other links in the system browser.
 */
#pragma warning disable
namespace PelriTia.Views.Company;

public partial class ServiceUpdatePage : ContentPage
{
    public ServiceUpdatePage(ServiceUpdateViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }

    void UpdateContent_Navigating(object sender, WebNavigatingEventArgs args)
    {
        if (args.Url.StartsWith("file://") || args.Url.StartsWith("about:blank"))
        {
            return;
        }

        // Not awaited, so the in-page navigation is cancelled at once.
        Browser.Default.OpenAsync(args.Url);

        args.Cancel = true;
    }
}
