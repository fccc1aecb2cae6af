/*
 * Shows service items as a searchable list split into a favourites group and a group of the rest.
 * Items come from the shared data management service. The grouped list is rebuilt from the
 * filtered items when the search text settles, a favourite flag changes, a refresh is requested or
 * a services-updated message arrives. OnAppearing subscribes to collection, item and messenger
 * events and OnDisappearing removes those subscriptions, so the two are meant to be called in
 * pairs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;


using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;

using System.Collections.ObjectModel;

namespace PelriTia.Views.Services;

public partial class ServicesViewModel : BaseViewModel {
    public IAsyncRelayCommand RefreshItemsCommand { get; }
    public IAsyncRelayCommand ClearSearchCommand { get; }

    [ObservableProperty]
    private string searchString;
    [ObservableProperty]
    private List<ServiceGroup> groupedItems;

    private ObservableCollection<RichServiceItem> Items;

    /// <summary>
    /// With a non-empty search string and a null Items collection, this yields an empty sequence.
    /// </summary>
    private IEnumerable<RichServiceItem> FilteredItems => string.IsNullOrEmpty(SearchString) ? Items : Items?.Where(x => MapService.Search(x, SearchString)) ?? [];
    private CancellationTokenSource _searchDebounceCts;

    private void RecalculateGroupedItems() {
        // Favourites go to the "Favourites" group and every other item to "All". Sorting keys
        // descending puts "Favourites" before "All". If no item is a favourite, only the "All"
        // group exists.
        GroupedItems =
            FilteredItems
            .Where(x => x != null)
            .GroupBy(x => x.IsFavourite)
            .Select(g => new ServiceGroup(g) { Key = g.Key ? "Favourites" : "All" })
            .OrderByDescending(x => x.Key)
            .ToList();

        // Cleared after every rebuild, whichever trigger caused it.
        IsRefreshing = false;
    }

    public ServicesViewModel(IServiceProvider serviceProvider) : base(serviceProvider) {
        RefreshItemsCommand = new AsyncRelayCommand(RefreshItemsCommandAsync);
        ClearSearchCommand = new AsyncRelayCommand(ClearSearchCommandAsync);

        this.Items = this.dataManagementService.RichServices;
        // A null collection compares false here, so only an empty collection triggers a reload.
        // The reload is not awaited.
        if (this.Items?.Count <= 0) {
            TryToGetDMSDataAgain();
        }
    }

    private async Task TryToGetDMSDataAgain() {
        try {
            // The reload is skipped without a configured identifier, and any exception it throws
            // is swallowed.
            if (string.IsNullOrEmpty(ConfigurationService.GetString("identifier"))) {
                return;
            }
            await dataManagementService.GetRegionsAsync();
            dataManagementService.InitDMSData(false, false);
        }
        catch (Exception) { }
    }

    private async Task RefreshItemsCommandAsync() {
        RecalculateGroupedItems();
    }

    private void RichServiceItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        if (e.PropertyName == nameof(RichServiceItem.IsFavourite) && sender is RichServiceItem) {
            RecalculateGroupedItems();
        }
    }

    private async Task ClearSearchCommandAsync() {
        SearchString = string.Empty;
    }

    internal override async Task OnAppearing() {
        // Runs on the thread pool without being awaited, so OnAppearing returns before the first
        // grouping is done.
        _ = Task.Run(() => {
            ListenForDataUpdates();

            // Items are wired for favourite changes at this point and again whenever the
            // collection changes.
            Items.CollectionChanged += Items_CollectionChanged;
            // Called directly with null arguments to hook every item already present.
            Items_CollectionChanged(Items, null);
            RecalculateGroupedItems();
        });
    }

    internal override async Task OnDisappearing() {
        Items.CollectionChanged -= Items_CollectionChanged;
        foreach (var item in Items) item.PropertyChanged -= RichServiceItem_PropertyChanged;
        WeakReferenceMessenger.Default.Unregister<RichServicesUpdatedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<DMSDataUpdatedMessage>(this);
    }

    private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
        foreach (var item in Items) {
            // Removing before adding keeps each item subscribed once, even though every collection
            // change walks all items.
            item.PropertyChanged -= RichServiceItem_PropertyChanged;
            item.PropertyChanged += RichServiceItem_PropertyChanged;
        }
    }

    private void ListenForDataUpdates() {
        if (!WeakReferenceMessenger.Default.IsRegistered<RichServicesUpdatedMessage>(this)) {
            WeakReferenceMessenger.Default.Register<ServicesViewModel, RichServicesUpdatedMessage>(this, (r, m) => {
                RecalculateGroupedItems();
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<DMSDataUpdatedMessage>(this)) {
            WeakReferenceMessenger.Default.Register<ServicesViewModel, DMSDataUpdatedMessage>(this, (r, m) => {
                // Only asks the data service to update the rich items. This handler does not
                // regroup.
                this.dataManagementService.UpdateRichServiceItems();
            });
        }
    }

    partial void OnSearchStringChanged(string value) {
        // Each change cancels the pending delay. If "ab" is typed within 100 ms, only the task
        // started for "b" regroups, 150 ms later.
        _searchDebounceCts?.Cancel();
        _searchDebounceCts = new CancellationTokenSource();

        _ = Task.Run(async () => {
            await Task.Delay(150, _searchDebounceCts.Token);

            if (_searchDebounceCts.IsCancellationRequested)
                return;
            RecalculateGroupedItems();
        });
    }
}

/// <summary>
/// Copies one group's items and carries the group label in Key.
/// </summary>
public class ServiceGroup(IEnumerable<RichServiceItem> collection) : List<RichServiceItem>(collection) {
    public string Key { get; set; }
}
