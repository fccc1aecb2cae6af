/*
 * Backs a region-selection screen. On appearing it restores the stored region and loads region
 * items from the data service into Items. OrderedItems sorts them by distance from the user's last
 * location, FilteredItems keeps those matching the search text, and GroupedItems groups the
 * filtered ones by type. These derived lists are recomputed on every read and refreshed by
 * notifications when Items or SearchString change, or explicitly after the location is fetched.
 * Selecting an item stores it, applies the region theme and returns to the root page. IsBusy keeps
 * loading and location lookup from overlapping.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Collections;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Flurl.Http;
using Humanizer;
using PelriTia.Helpers;
using PelriTia.Resources.StringResources;
using PelriTia.Models;
using PelriTia.Services;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel;
using System.ComponentModel;
using System.Globalization;

namespace PelriTia.Views.Region
{
    public partial class RegionViewModel : BaseViewModel
    {
        /// <summary>
        /// Setting Region also notifies HasRegionAndOnlyOneToChoose, which depends on it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasRegionAndOnlyOneToChoose))]
        private RegionModel region;

        [ObservableProperty]
        private Location userLocation;

        /// <summary>
        /// Replacing Items notifies every derived property so bound views recompute them.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(GroupedItems))]
        [NotifyPropertyChangedFor(nameof(OrderedItems))]
        [NotifyPropertyChangedFor(nameof(HasRegionAndOnlyOneToChoose))]
        private List<RegionItemViewModel> items;

        /// <summary>
        /// Search changes refresh only GroupedItems; OrderedItems ignores the search text.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(GroupedItems))]
        private string searchString;

        public List<RegionItemViewModel> OrderedItems
        {
            get
            {
                // Null Items gives an empty list; without a location the same Items list is
                // returned unsorted.
                if (Items is null) return [];
                if (UserLocation == null) return Items;
                try
                {
                    return Items.OrderBy(x =>
                    {
                        // Coordinates are strings parsed with the invariant culture, so "52.1"
                        // parses on any device; an item without a Location is measured from a
                        // default Location().
                        var itemLocation = x.Location is null ? new Location() : new Location(double.Parse(x.Location?.Latitude, CultureInfo.InvariantCulture), double.Parse(x.Location?.Longitude, CultureInfo.InvariantCulture));
                        return Location.CalculateDistance(UserLocation, itemLocation, DistanceUnits.Kilometers);
                    }).ToList();
                }
                catch (Exception ex)
                {
                    // One unparsable coordinate throws here, so it is recorded and the whole list
                    // falls back to unsorted order.
                    crashService.RecordException(ex);
                    return Items;
                }
            }
        }

        public List<IGrouping<string, RegionItemViewModel>> GroupedItems 
        { 
            get 
            {
                // Grouping runs on the filtered items, and groups keep the order in which each
                // Type first appears; null filtered items give an empty list.
                return FilteredItems?.GroupBy(x => x.Type)?.ToList() ?? [];
            } 
        }


        /// <summary>
        /// True only when exactly one item is loaded and a region is set.
        /// </summary>
        public bool HasRegionAndOnlyOneToChoose => Items?.Count == 1 && Region is not null;

        private IEnumerable<RegionItemViewModel> FilteredItems
        {
            get
            {
                // With no search text, Items is returned as is, possibly null; GroupedItems
                // absorbs that null.
                if (string.IsNullOrEmpty(SearchString))
                {
                    return Items;
                }
                else if (Items == null)
                {
                    return [];
                }
                else
                {
                    // Lazy filter, so the search runs again each time the result is enumerated.
                    return Items.Where(x => Search(x, SearchString));
                }
            }
        }


        private ILocationService _locationService;

        /// <summary>
        /// Joins display name, description and each destination's description and name, strips
        /// spaces and lowercases both sides, then checks for a substring. Example: the term "new
        /// york" becomes "newyork" and matches DisplayName "New York". Because fields are joined, a
        /// term can span two of them.
        /// </summary>
        public static bool Search(RegionItemViewModel x, string searchTerm)
        {
            var descriptionName = x.DisplayName + x.Description;
            var subtitles = x.Destinations.Select(d => (d.Description + d.Name)).Prepend(descriptionName).Distinct().AsEnumerable();

            return string.Join("", subtitles).Replace(" ", "")
                .ToLower().Contains(searchTerm.Replace(" ", "").ToLower());
        }


        public RegionViewModel(IServiceProvider serviceProvider, ILocationService locationService) : base(serviceProvider)
        {
            _locationService = locationService;

            CloseCommand = new AsyncRelayCommand(CloseCommandAsync);
            SelectedCommand = new AsyncRelayCommand<RegionItemViewModel>(SelectedCommandAsync);
            OrderByClosestCommand = new AsyncRelayCommand(OrderByClosestCommandAsync);
            ClearRegionCommand = new AsyncRelayCommand(ClearRegionCommandAsync);
        }

        private async Task ClearRegionCommandAsync()
        {
            // Forgets the stored choice, so the list is shown again and a region must be chosen.
            StorageHelper.Region = null;
            Region = null;
        }

        public async Task GetRegions()
        {
            // A call during another load or lookup is dropped, not queued.
            if (IsBusy) return;


            try
            {
                IsBusy = true;

                var regions = await dataManagementService.GetRegionsAsync();
                // Assigning a new list raises the notifications that rebuild all derived lists.
                Items = regions.Items.Select(x => new RegionItemViewModel(x)).ToList();
            }
            catch (Exception ex)
            {
                // On failure Items keeps its previous value.
                HandleException(ex, "", ErrorResources.Error, false);
            }
            finally
            {
                // Reset in finally so a failed load does not block later calls.
                IsBusy = false;
            }
        }

        private async Task OrderByClosestCommandAsync()
        {
            if (IsBusy) return;

            IsBusy = true;

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                UserLocation = await _locationService.GetLastLocationAsync();
                if(UserLocation is not null)
                {
                    // UserLocation has no NotifyPropertyChangedFor, so the re-sort notification is
                    // raised here by hand.
                    OnPropertyChanged(nameof(OrderedItems));
                }
                else
                {
                    await DisplayErrorMessage("Cannot find location", "We were unable to find your location.");
                }
            });

            IsBusy = false;

        }

        private async Task SelectedCommandAsync(RegionItemViewModel model)
        {
            // The choice is kept both in storage and in memory, and the theme is applied before
            // navigating to the root.
            IsLoading = true;
            StorageHelper.Region = model;
            Region = model;
            await _styleService.SetRegionTheme();

            IsLoading = false;
            await navigationService.GoToRootAsync();
            INavigationService.CurrentShell.FlyoutIsPresented = false;
        }

        private async Task CloseCommandAsync()
        {
            await navigationService.GoBackAsync();
        }

        public IAsyncRelayCommand CloseCommand { get; }
        public IAsyncRelayCommand<RegionItemViewModel> SelectedCommand { get; }
        public IAsyncRelayCommand OrderByClosestCommand { get; }
        public IAsyncRelayCommand ClearRegionCommand { get; }

        internal override async Task OnAppearing()
        {
            // The work runs on a thread-pool task that is not awaited, so the page shows before
            // the stored region and items arrive.
            _ = Task.Run(() =>
            {
                Region = StorageHelper.Region;
                GetRegions();
            });
        }

        internal override Task OnDisappearing()
        {
            return NotImplmented();
        }
    }

}
