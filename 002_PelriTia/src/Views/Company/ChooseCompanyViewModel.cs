/*
 * Lets the user pick a company from the list stored in configuration under "companies". Selecting
 * one records it as an analytics user property and refetches the remote configuration. The choice
 * is saved and the page closes only when the refetched configuration has a non-empty "identifier"
 * and its "company" value equals the chosen name. If either check fails, an error snackbar appears
 * and the stored preference stays as it was.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;

namespace PelriTia.Views.Company;

public partial class ChooseCompanyViewModel : BaseViewModel
{
    public IAsyncRelayCommand<MultiCompany> ItemSelectedCommand { get; }
    [ObservableProperty] MultiCompanyList items;
    ICache _memoryCache;

    public ChooseCompanyViewModel(IServiceProvider serviceProvider, ICache memoryCache) : base(serviceProvider)
    {
        _memoryCache = memoryCache;
        ItemSelectedCommand = new AsyncRelayCommand<MultiCompany>(ItemSelectedCommandAsync);
        // The list is read once, at construction, so later configuration changes show only in a
        // new instance of this view model.
        Items = ConfigurationService.Get<MultiCompanyList>("companies");
    }

    async Task ItemSelectedCommandAsync(MultiCompany company)
    {
        // A null selection, such as a cleared selection, does nothing.
        if (company != null)
        {
            analyticsService.SetUserProperty("company", company.Name);
            analyticsService.Log("user_property", "screen_view", "screen_name");

            await Task.Delay(10);

            await ConfigurationService.FetchConfigAsync();
            await ConfigurationService.FetchConfigAsync();

            // For example, choosing "A" while the fetched configuration still says "B" shows the
            // snackbar and saves nothing.
            if (string.IsNullOrEmpty(ConfigurationService.GetString("identifier")) ||
                ConfigurationService.GetString("company") != company.Name)
            {
                Snackbar.Make("Could not change company, please try again", null, "OK", TimeSpan.FromSeconds(10),
                        StyleService.SnackbarError(), null)
                    .Show();
                return;
            }


            // Written only after both checks pass, under the preference key "Company".
            StorageHelper.SetPreference("Company", company);
            navigationService.GoBackAsync();
        }
    }

    internal override async Task OnAppearing()
    {
    }

    internal override Task OnDisappearing()
    {
        return NotImplmented();
    }
}
