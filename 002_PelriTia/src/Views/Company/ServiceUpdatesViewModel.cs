/*
 * Lists service updates. When the page appears, updates are fetched on a background task and each
 * raw item is wrapped in a ServiceUpdateModel. Selecting an update navigates to the item route and
 * passes the model under the key "Item".
 */
using System.CodeDom.Compiler;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Services;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Company;

public partial class ServiceUpdatesViewModel : BaseViewModel
{
    public ServiceUpdatesViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        ItemSelectedCommand = new AsyncRelayCommand<ServiceUpdateModel>(ItemSelectedCommandAsync);
    }

    private async Task ItemSelectedCommandAsync(ServiceUpdateModel model)
    {
        navigationService.GoToAsync("Company_ServiceUpdates_Item",
            new Dictionary<string, object> { { "Item", model } });
    }

    public IAsyncRelayCommand<ServiceUpdateModel> ItemSelectedCommand { get; }

    internal override async Task OnAppearing()
    {
        _ = Task.Run(() =>
        {
            GetServiceUpdates();
        });
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }


    [ObservableProperty] public List<ServiceUpdateModel> items = new();

    async Task GetServiceUpdates()
    {
        // Stops overlapping fetches when the page appears again during a load.
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            var result = await dataManagementService.GetServiceUpdatesAsync();
            // Replaces the whole list. If the fetch throws, Items keeps its previous contents.
            Items = result.Items.Select(x => new ServiceUpdateModel(x)).ToList();
        }
        catch (Exception e)
        {
            HandleException(e, "", ErrorResources.Error, false);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
