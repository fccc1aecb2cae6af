/*
 * Base view model for the company pages. At construction it captures the app name, version, build
 * and installed UI culture name, and reads contact details from the configuration key "contacts".
 * Its command opens a tapped URL in the system-preferred browser.
 */
using System.Globalization;
using System.Resources;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Services;
using System.Runtime;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace PelriTia.Views.Company;

public class CompanyViewModel : BaseViewModel
{
    public Models.Contacts Contacts { get; private set; }


    public IAsyncRelayCommand<string> Url_Tapped_Command { get; }

    public CompanyViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // These values are read once, when the view model is built.
        AppName = AppInfo.Name;
        Version = AppInfo.VersionString;
        Build = AppInfo.BuildString;
        Culture = CultureInfo.InstalledUICulture.Name;
        Contacts = ConfigurationService.Get<Models.Contacts>("contacts");

        Url_Tapped_Command = new AsyncRelayCommand<string>(UrlTappedAsync);
    }

    private async Task UrlTappedAsync(string s)
    {
        await navigationService.GoToUrl(s, BrowserLaunchMode.SystemPreferred);
    }


    /// <summary>
    /// There is nothing to load or release, so both lifecycle hooks complete at once.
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
