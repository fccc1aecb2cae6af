/*
 * Backs a vehicle details view. It reads the currently selected live bus from the map service,
 * loads that bus's vehicle record through the data management service, and exposes commands to
 * refresh the record or navigate back. The constructor starts an unawaited load and resolves the
 * destination name, so the map service must already hold a current vehicle when this view model is
 * built.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views;


namespace PelriTia.Views.Services;

public partial class VehicleViewModel : BaseViewModel, IQueryAttributable
{
    public LiveBusLocationUpdateModel? Bus => MapService.CurrentVehicle;

    [ObservableProperty] 
    [NotifyPropertyChangedFor(nameof(HasLiveInfo))]
    Vehicle? vehicleInfo;

    /// <summary>
    /// True when the loaded vehicle has occupancy, timing status or last-cleaned set; false while
    /// VehicleInfo is null.
    /// </summary>
    public bool HasLiveInfo => (VehicleInfo?.Occupancy != null || VehicleInfo?.TimingStatus != null || VehicleInfo?.LastCleaned != null);

    [ObservableProperty] string destinationName;

    public VehicleViewModel(IServiceProvider serviceProvider, IMapService mapService) : base(serviceProvider)
    {
        MapService = mapService;

        CloseModalCommand = new AsyncRelayCommand(CloseModalCommandAsync);
        // Passes true to force a refresh, while the constructor's call uses the default false.
        GetCommand = new AsyncRelayCommand(() => GetCommandAsync(true));

        GetCommandAsync();

        // When the journey's destination has no name, falls back to the stop looked up by its
        // Atcocode.
        DestinationName = Bus!.CurrentJourney.Destination.Name ?? dataManagementService.QueryServices.GetStop(Bus.CurrentJourney.Destination.Atcocode)?.Name;
    }

    public IMapService MapService { get; }
    public IAsyncRelayCommand CloseModalCommand { get; }
    public IAsyncRelayCommand GetCommand { get; }


    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        var url = DictionaryHelper.GetValue<string>(query, "VehicleRef");
        if (url != null)
        {
            MapService.SetSelectedVehicleRef(url);
        }
    }
    public async Task GetCommandAsync(bool forceRefresh = default)
    {
        // A call made while a load is running is dropped, not queued.
        if (this.IsBusy)
            return;
        if (this.Bus == null)
            return;
        try
        {
            this.IsBusy = true;
            this.VehicleInfo = await this.dataManagementService.GetVehicleAsync(forceRefresh, this.Bus.Vehicle.Ref);
        }     
        catch (Exception ex)
        {
            await this.HandleException(ex, ErrorResources.Error, ErrorResources.Error, false);
        }
        finally
        {
            this.IsBusy = false;
            // Both flags are cleared whether or not the load succeeded.
            this.IsRefreshing = false; 
        }
    }

    async Task CloseModalCommandAsync()
    {
        await this.navigationService.GoBackAsync();
        return;
    }

    internal override Task OnAppearing() => Task.CompletedTask;
    internal override Task OnDisappearing() => Task.CompletedTask;
}
