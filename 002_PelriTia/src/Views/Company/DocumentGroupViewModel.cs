/*
 * Shows one document group received through a navigation query parameter and opens its links in
 * the system-preferred browser.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using PelriTia.Models;
using PelriTia.Services;
using System.Collections.Generic;

namespace PelriTia.Views.Company;

public partial class DocumentGroupViewModel : CompanyViewModel, IQueryAttributable
{
    [ObservableProperty] public DocumentGroupItem documentGroup;
    public IAsyncRelayCommand<string> OpenLinkCommand { get; }

    public DocumentGroupViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        OpenLinkCommand = new AsyncRelayCommand<string>(OpenLinkCommandAsync);
    }

    private async Task OpenLinkCommandAsync(string url)
    {
        await navigationService.GoToUrl(url, BrowserLaunchMode.SystemPreferred);
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The indexer throws KeyNotFoundException if "DocumentGroup" is absent. If the value has a
        // different type, `as` yields null.
        DocumentGroup = query["DocumentGroup"] as DocumentGroupItem;
    }
}
