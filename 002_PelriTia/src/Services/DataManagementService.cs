/*
 * Sits between the app's pages and the API, and keeps reads in an in-memory cache with per-key
 * lifetimes. Writes and messenger events clear or expire those cache entries. The timetable for
 * the chosen region comes from the in-memory copy or a stored file for today. That copy is checked
 * against the server's line update times, and if it is missing, empty or out of date, a new one is
 * downloaded. The result becomes QueryServices and is wrapped into RichServices with favourites,
 * subscriptions and service updates. InitDMSData shares a running load through _initTask and
 * _initRegionId. A load whose region changed while it ran drops its result.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using Microsoft.Maui.ApplicationModel;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Views.Friends;
using PelriTia.Views.Notifications;

namespace PelriTia.Services;

/// <inheritdoc cref="IDataManagementService"/>
public class DataManagementService : IDataManagementService
{
    /// <summary>
    /// Prefix of each stored timetable key, and name of the stored collection that records those
    /// keys with their expiry.
    /// </summary>
    const string KEY_DMS_DATA = "DMSData";
    /// <summary>
    /// The last token sent to the server, kept so the next update can name the one it replaces.
    /// </summary>
    const string KEY_NOTIFICATION_TOKEN = "NotificationToken";
    /// <summary>
    /// Lifetimes of cached reads: the user's own data changes often, content seldom.
    /// </summary>
    static readonly TimeSpan ShortExpiry = TimeSpan.FromMinutes(5);
    static readonly TimeSpan LongExpiry = TimeSpan.FromMinutes(60);

    readonly IServiceProvider _serviceProvider;
    readonly IAPIService _apiService;
    readonly ICache _memoryCache;
    readonly IFavouritesService _favouritesService;
    readonly IFirebaseConfigService _configurationService;
    readonly ILocationService _locationService;
    readonly IAuthenticationService _authenticationService;

    /// <summary>
    /// The latest timetable load. GetServiceAndRoutes waits on it, and InitDMSData returns it to
    /// callers for the same region.
    /// </summary>
    Task? _initTask;
    int? _initRegionId;
    /// <summary>
    /// The dataKey that QueryServices was loaded under, so a reload for the same region on the same
    /// day reuses it without reading storage.
    /// </summary>
    string? _loadedDataKey;
    /// <summary>
    /// A single shared fetch of the map themes, set back to null when it fails.
    /// </summary>
    Task<MapThemes>? _mapThemes;

    /// <summary>
    /// Replaced whole by each completed load and empty until the first one.
    /// </summary>
    public DMSData QueryServices { get; private set; } = new();
    public ObservableCollection<RichServiceItem> RichServices { get; } = [];

    public DataManagementService(IServiceProvider serviceProvider, IAPIService apiService, ICache memoryCache, IFavouritesService favouritesService, IFirebaseConfigService configurationService, ILocationService locationService, IAuthenticationService authenticationService)
    {
        _serviceProvider = serviceProvider;
        _apiService = apiService;
        _memoryCache = memoryCache;
        _favouritesService = favouritesService;
        _configurationService = configurationService;
        _locationService = locationService;
        _authenticationService = authenticationService;

        // Sent after payment, free claims, gifting and bookings: the next reads fetch again.
        WeakReferenceMessenger.Default.Register<ClearMyTicketsAndBookingsCache>(this, (r, m) => ClearMyTicketsAndBookings());

        // Another user may sign in next, so nothing of this user's stays in the cache.
        WeakReferenceMessenger.Default.Register<SignedOutMessage>(this, (r, m) =>
        {
            ClearMyTicketsAndBookings();
            StorageHelper.SetPreference<CachedData<MyTicketsResponseModel>>(StorageHelper.KEY_MY_TICKETS, null);
            _memoryCache.ClearCache(CacheKeys.Notifications);
            _memoryCache.ClearCache(CacheKeys.Subscriptions);
            _memoryCache.ClearCache(CacheKeys.Friends);
        });

        // A new region needs its own timetable.
        WeakReferenceMessenger.Default.Register<PreferenceChange<Models.RegionModel>>(this, (r, m) =>
        {
            // A null region is ignored. The line-update cache key holds no region id, so the
            // previous region's entry must go before the new load checks against it.
            if (m.Value != null)
            {
                _memoryCache.ClearCache(CacheKeys.DMSDataLineIdUpdates);
                // Not awaited. Load errors and progress are reported by messages from inside the
                // load.
                InitDMSData();
            }
        });
    }

    /// <summary>
    /// The ticket list is a single key. Ticket and booking reads make one key per ticket or query,
    /// so those are tracked in collections and expired together.
    /// </summary>
    void ClearMyTicketsAndBookings()
    {
        _memoryCache.ClearCache(CacheKeys.MyTickets);
        _memoryCache.ExpireCollection(CacheKeys.MyTicketsCacheCollection);
        _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);
    }

    /// <summary>
    /// The cached value unless force is set or there is none; a fetched value is cached and, with
    /// a collection, its key is added to it.
    /// </summary>
    async Task<T> CachedAsync<T>(string key, bool force, TimeSpan expiry, Func<Task<T>> fetch, CacheKeys? collection = null) where T : class
    {
        // A null from the cache counts as a miss, so fetch runs again.
        if (!force && _memoryCache.GetCache<T>(key) is { } cached)
            return cached;

        // If fetch throws, the exception reaches the caller and nothing is cached or added to the
        // collection.
        var data = await fetch();
        _memoryCache.SetCache(key, data, expiry);
        if (collection is { } c)
            _memoryCache.AddKeyToCollection(c, key);
        return data;
    }

    /// <summary>
    /// Null while no region is chosen, and read again on each access.
    /// </summary>
    static int? RegionId => StorageHelper.Region?.Id;
    static string? RegionName => StorageHelper.Region?.Name;

    #region Timetable

    /// <summary>
    /// Example: two calls for region 7 during its load both get the same task. A call for region 9
    /// starts a second load, and the first load later drops its result at the region check.
    /// </summary>
    public Task InitDMSData(bool useStoredData = true, bool checkForUpdates = true)
    {
        // A call while the same region loads joins that load.
        if (_initTask is { IsCompleted: false } && _initRegionId == RegionId)
            return _initTask;

        _initRegionId = RegionId;
        return _initTask = LoadDMSDataAsync(useStoredData, checkForUpdates);
    }

    async Task LoadDMSDataAsync(bool useStoredData, bool checkForUpdates)
    {
        // With no region, nothing loads and no messages are sent, because this returns before the
        // try block whose finally would send them.
        if (StorageHelper.Region is not { } region)
            return;

        try
        {
            WeakReferenceMessenger.Default.Send(new DMSDataUpdatingMessage(true, "Loading service data..."));

            // Departures are dated when the data is built, so a stored copy serves its day only.
            string dataKey = $"{KEY_DMS_DATA}_{region.Id}_{DateTime.Today:yyyyMMdd}";
            // Deletes stored copies whose collection expiry has passed; each copy is registered to
            // expire the day after it was saved.
            await StorageHelper.RemoveExpiredBinaryData<DMSData>(KEY_DMS_DATA);

            DMSData? data = null;
            if (useStoredData)
                data = _loadedDataKey == dataKey ? QueryServices : await StorageHelper.LoadBinaryDataAsync<DMSData>(dataKey);

            // Only data with content is checked. Any newer or unknown line on the server discards
            // the whole copy so that it is downloaded.
            if (data?.HasData() == true && checkForUpdates && await HasLineUpdatesAsync(region.Id, data))
                data = null;

            // True for null or empty data, which includes every call with useStoredData false and
            // every copy discarded above.
            bool downloaded = data?.HasData() != true;
            if (downloaded)
            {
                WeakReferenceMessenger.Default.Send(new DMSDataUpdatingMessage(true, "Optimising service data..."));
                data = new DMSData(await _apiService.GetDMSDataAsync(region.Id, null));
            }

            // The region changed while this one loaded: its own load takes over.
            if (region.Id != RegionId)
                return;

            QueryServices = data;
            _loadedDataKey = dataKey;
            // Rich items are rebuilt before DMSDataUpdatedMessage is sent, so listeners see the
            // new collection.
            await UpdateRichServiceItems();
            WeakReferenceMessenger.Default.Send(new DMSDataUpdatedMessage());

            if (downloaded)
            {
                // Saved after publishing. A failed save is reported as an ExceptionMessage, but
                // the new data is already in use.
                await StorageHelper.SaveBinaryDataAsync(dataKey, data);
                StorageHelper.AddKeyToCollection(KEY_DMS_DATA, dataKey, DateTime.Today.AddDays(1));
            }
        }
        catch (Exception ex)
        {
            // Exceptions stop here, so _initTask never faults and callers that await it do not
            // throw.
            WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
        }
        finally
        {
            WeakReferenceMessenger.Default.Send(new DMSDataUpdatingMessage(false));
        }
    }

    /// <summary>
    /// True when the server knows a line that the data lacks, or a line updated after the data's
    /// copy of it.
    /// </summary>
    async Task<bool> HasLineUpdatesAsync(int regionId, DMSData data)
    {
        // Cached for five minutes under one key for every region, which is why a region change
        // clears it.
        var updates = await CachedAsync(CacheKeys.DMSDataLineIdUpdates.ToString(), false, ShortExpiry, () => _apiService.GetDMSDataLineIdUpdatesAsync(regionId, null));
        // Latest update time per line. Example: entries for line A at 10:00 and 12:00 give A →
        // 12:00.
        var local = data.LineIdUpdates()
            .GroupBy(x => x.Item1)
            .ToDictionary(g => g.Key, g => g.Max(x => x.Item2));

        // Example: the server reports A at 12:30, so 12:30 > 12:00 gives true; a line missing from
        // local also gives true; null Items gives false.
        return updates.Items?.Any(u => !local.TryGetValue(u.BushubLineId, out DateTime updated) || u.LastUpdated > updated) == true;
    }

    public async Task UpdateRichServiceItems()
    {
        // Built into a list first so that RichServices changes only once, on the main thread.
        var items = QueryServices.GetServices().Select(x => new RichServiceItem(_serviceProvider, x)).ToList();
        var favourites = _favouritesService.Services();
        // Either value may be null when unknown, and each item is given the null as is.
        var subscriptions = await GetSubscriptionsOrNullAsync();
        var serviceUpdates = await GetServiceUpdatesOrNullAsync();

        foreach (var item in items)
        {
            // Items are updated one after another, each awaited before the next.
            await item.UpdateFavouritesKnowledge(favourites);
            await item.UpdateSubscriptionKnowledge(subscriptions);
            await item.UpdateServiceUpdatesDataKnowledge(serviceUpdates);
        }

        // Pages hold this collection, so it is refilled rather than replaced.
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Clear then Add raises a change event for each step on the collection the pages hold.
            RichServices.Clear();
            items.ForEach(RichServices.Add);
        });

        WeakReferenceMessenger.Default.Send(new RichServicesUpdatedMessage());
    }

    /// <summary>
    /// Goes through the same cached reads as UpdateRichServiceItems, so repeated calls within the
    /// cache lifetimes do not call the server.
    /// </summary>
    public async Task UpdateRichServiceItem(RichServiceItem item)
    {
        await item.UpdateFavouritesKnowledge(_favouritesService.Services());
        await item.UpdateSubscriptionKnowledge(await GetSubscriptionsOrNullAsync());
        await item.UpdateServiceUpdatesDataKnowledge(await GetServiceUpdatesOrNullAsync());
    }

    /// <summary>
    /// Null (unknown) when signed out or unreachable.
    /// </summary>
    async Task<List<SubscriptionItem>?> GetSubscriptionsOrNullAsync()
    {
        try
        {
            // Signed out gives null without a call. Signed in reads through the subscriptions
            // cache.
            return _authenticationService.IsLoggedIn ? await GetSubscriptionsAsync(false) : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    async Task<List<RssModelModel>?> GetServiceUpdatesOrNullAsync()
    {
        try
        {
            // Any failure gives null, and Items may itself be null.
            return (await GetServiceUpdatesAsync()).Items;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public async Task<ServiceItem?> GetServiceAndRoutes(List<string> tmcs)
    {
        // A selection made while the timetable loads waits for it.
        if (_initTask != null)
            await _initTask;
        return QueryServices.GetService(tmcs);
    }

    public async Task AssignWaypoints(RichServiceItem item)
    {
        // Routes are matched to journeys by Id. Journeys with no match, or all journeys when
        // waypoints is null, keep their current Route.
        var waypoints = await _apiService.GetRouteWaypointsAsync(item.LineId);
        foreach (var journey in item.Journeys ?? [])
        {
            if (waypoints?.Find(x => x.Id == journey.Id)?.Route is { } route)
                journey.Route = route;
        }
    }

    /// <summary>
    /// Regions are cached for an hour under a StorageHelper key.
    /// </summary>
    public Task<RegionResponseModel> GetRegionsAsync()
        => CachedAsync(StorageHelper.KEY_REGIONS, false, LongExpiry, () => _apiService.GetRegionsAsync(null));

    #endregion

    #region Map

    public async Task<MapTheme> MapTheme()
    {
        try
        {
            // Asked for with every map style, so the themes are fetched once.
            var themes = await (_mapThemes ??= _apiService.GetMapThemes());
            // A missing or unknown configured name falls back to the first theme, or null when
            // there are none.
            return themes.GetValueOrDefault(_configurationService.GetString(IFirebaseConfigService.map_theme) ?? "") ?? themes.Values.FirstOrDefault();
        }
        catch (Exception)
        {
            // Cleared so the next call fetches again. Callers already awaiting the failed task
            // still get the exception.
            _mapThemes = null;
            throw;
        }
    }

    public async Task<List<LiveBusLocationUpdateModel>> GetVehiclesAsync()
        => RegionId is { } regionId ? (await _apiService.GetVehiclesAsync(regionId)).Items ?? [] : [];

    public Task<Vehicle?> GetVehicleAsync(bool force, string vehicleRef)
        => CachedAsync($"Vehicle_{vehicleRef}", force, TimeSpan.FromMinutes(1), async () => (await _apiService.GetVehicleAsync(vehicleRef, RegionId ?? 0)).Objects?.FirstOrDefault());

    #endregion

    #region Bookings

    public Task<List<BookingResponseModel>> GetBookingsAsync(DateTime? startDate, DateTime? endDate, bool force)
        => CachedAsync($"Bookings_{RegionId}_{startDate:O}_{endDate:O}", force, ShortExpiry, () => _apiService.GetBookingsAsync(RegionId, startDate, endDate), CacheKeys.BookingsCacheCollection);

    public Task<BookingResponseModel> GetBookingAsync(int id, bool force)
        => CachedAsync($"Booking_{id}", force, ShortExpiry, () => _apiService.GetBookingAsync(id), CacheKeys.BookingsCacheCollection);

    public async Task CancelBookingAsync(int id)
    {
        await _apiService.CancelBookingAsync(id);
        // Runs only after the server accepts the cancel. A failed cancel leaves the cache as it
        // was.
        _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);
    }

    public Task RateBooking(RateBookingInputModel rating) => _apiService.RateBooking(rating);

    #endregion

    #region Tickets

    public async Task<CachedData<MyTicketsResponseModel>> GetMyTickets(bool force)
    {
        if (!force && _memoryCache.GetCache<CachedData<MyTicketsResponseModel>>(CacheKeys.MyTickets) is { } cached)
            return cached;

        try
        {
            // Only the first 100 tickets, from offset 0.
            var data = new CachedData<MyTicketsResponseModel>(await _apiService.GetMyTicketsAsync(100, 0, null, null, null));
            _memoryCache.SetCache(CacheKeys.MyTickets, data, ShortExpiry);
            // Kept on the phone, so the tickets show without a connection.
            StorageHelper.SetPreference(StorageHelper.KEY_MY_TICKETS, data);
            return data;
        }
        catch (Exception) when (StorageHelper.GetPreference<CachedData<MyTicketsResponseModel>>(StorageHelper.KEY_MY_TICKETS) is { } stored)
        {
            return stored;
        }
    }

    /// <summary>
    /// A null tripId leaves the key ending in "_", for example "MyTicket_12_".
    /// </summary>
    static string MyTicketKey(int ticketId, int? tripId) => $"MyTicket_{ticketId}_{tripId}";

    public async Task<TicketItem> GetMyTicketByIdAsync(int ticketId, int? tripId, bool force)
    {
        // The location is read before the cache check, so on a cache hit it goes unused.
        string location = (await _locationService.GetLastLocationAsync()).ToLatLngString();
        return await CachedAsync(MyTicketKey(ticketId, tripId), force, ShortExpiry, () => _apiService.GetMyTicketByIdAsync(ticketId, location, tripId), CacheKeys.MyTicketsCacheCollection);
    }

    public async Task ResumeTicket(string uniqueCode)
    {
        await _apiService.ResumeTicket(uniqueCode, (await _locationService.GetLastLocationAsync()).ToLatLngString());
        // Cleared only once the server has accepted the resume.
        ClearMyTicketsAndBookings();
    }

    public async Task<TicketItem> ActivateTicket(string uniqueCode, int ticketId)
    {
        var ticket = await _apiService.ActivateTicket(uniqueCode, (await _locationService.GetLastLocationAsync()).ToLatLngString());
        // Must come before the seeding below, or the clear would remove the new entry.
        ClearMyTicketsAndBookings();
        // The ticket opens next, so it is shown as activated without another call.
        _memoryCache.SetCache(MyTicketKey(ticketId, null), ticket, ShortExpiry);
        _memoryCache.AddKeyToCollection(CacheKeys.MyTicketsCacheCollection, MyTicketKey(ticketId, null));
        return ticket;
    }

    /// <summary>
    /// A null region name gives "TicketGroups_".
    /// </summary>
    string TicketGroupsKey => $"TicketGroups_{RegionName}";

    public Task<TicketGroupModel> GetTicketGroupsAsync(bool force)
        => CachedAsync(TicketGroupsKey, force, LongExpiry, () => _apiService.GetGroups(RegionName));

    public async Task<GroupResponseItem> JoinGroupByRequest(int groupId) => UpdateCachedGroup(await _apiService.JoinGroupByRequest(groupId));

    public async Task<GroupResponseItem> JoinGroupByCode(int groupId, string code) => UpdateCachedGroup(await _apiService.JoinGroupByCode(groupId, code));

    /// <summary>
    /// Puts the group with its new membership into the cached list.
    /// </summary>
    GroupResponseItem UpdateCachedGroup(GroupResponseItem group)
    {
        // No cached list, or no entry with the same Id, leaves the cache as it is; the group is
        // returned either way.
        var groups = _memoryCache.GetCache<TicketGroupModel>(TicketGroupsKey)?.Objects;
        int index = groups?.FindIndex(x => x.Id == group.Id) ?? -1;
        if (index >= 0)
            groups[index] = group;
        return group;
    }

    public Task<bool> GiftTicketAsync(string uniqueCode, int friendId) => _apiService.GiftTicket(uniqueCode, friendId);

    #endregion

    #region Cart, payment and orders

    public Task<CartModel> GetCart() => _apiService.GetCart();
    public Task<CartModel> UpdateCart(int id, int quantity) => _apiService.UpdateCart(id, quantity);
    public Task<CartModel> AddToCart(int id, int quantity = 1) => _apiService.AddToCart(id, quantity);
    public Task<CartModel> RemoveFromCart(int id) => _apiService.RemoveFromCart(id);
    public Task<CartModel> EmptyCart() => _apiService.EmptyCart();
    public Task<CartModel> ApplyPromoCodeToCart(string promocode) => _apiService.ApplyPromoCodeToCart(promocode);
    public Task<CartModel> RemovePromoCodeToCart() => _apiService.RemovePromoCodeToCart();
    public Task<bool> PayFree() => _apiService.PayFree();
    public Task<PaymentIntentResponse> InitiatePayment() => _apiService.InitiatePayment();
    public Task<OrdersResponseModel> GetMyOrdersAsync(int? limit, int? offset) => _apiService.GetMyOrdersAsync(limit, offset);

    #endregion

    #region Notifications

    public Task<NotificationsResponseModel> GetNotificationsAsync(bool force)
        => CachedAsync(CacheKeys.Notifications.ToString(), force, ShortExpiry, _apiService.GetNotificationsAsync);

    /// <summary>
    /// Example: group name "X12" with a service whose ticket machine code is "X12" and line name
    /// "12" is listed as "12", and an unmatched name stays "X12". Names use QueryServices at fetch
    /// time and stay cached for five minutes. Null Objects gives an empty list.
    /// </summary>
    public Task<List<SubscriptionItem>> GetSubscriptionsAsync(bool force)
        => CachedAsync(CacheKeys.Subscriptions.ToString(), force, ShortExpiry, async () =>
            (await _apiService.GetSubscriptionsAsync()).Objects?
                // A service's key is its ticket machine code; it is listed under its line name.
                .Select(x => new SubscriptionItem(QueryServices.GetServices().Find(s => s.TicketMachine?.Code == x.GroupName)?.LineName ?? x.GroupName, x.GroupName, x.Action, true))
                .ToList() ?? []);

    public async Task SubscribeToGroupAsync(SubscriptionItem item)
    {
        await _apiService.SubscribeToGroupAsync(item.Key, item.Type);
        // Cleared only after the server accepts, so the next read fetches the new list.
        _memoryCache.ClearCache(CacheKeys.Subscriptions);
    }

    public async Task UnSubscribeToGroupAsync(SubscriptionItem item)
    {
        await _apiService.UnSubscribeToGroupAsync(item.Key, item.Type);
        _memoryCache.ClearCache(CacheKeys.Subscriptions);
    }

    /// <summary>
    /// The server swaps the token it was last given for the new one.
    /// </summary>
    public async Task UpdateNotificationTokenAsync(string token)
    {
        // Every platform other than iOS is sent as Android.
        var appType = DeviceInfo.Platform == DevicePlatform.iOS ? AppType.IOS : AppType.Android;
        // The previous token is null on the first call.
        await _apiService.UpdateNotificationTokenAsync(appType, token, StorageHelper.GetStringPreference(KEY_NOTIFICATION_TOKEN));
        // Saved only after the server accepts. A failure keeps the old token, so the next call
        // asks for the same swap again.
        StorageHelper.SetStringPreference(KEY_NOTIFICATION_TOKEN, token);
    }

    #endregion

    #region Friends

    public Task<List<FriendEntity>> GetFriendsAsync(bool force)
        => CachedAsync(CacheKeys.Friends.ToString(), force, ShortExpiry, () => _apiService.GetFriends());

    public async Task<FriendEntity> CreateFriendAsync(NewFriendFormViewModel form)
    {
        var friend = await _apiService.CreateFriend(form.EmailAddress, form.FirstName, form.LastName);
        // The next GetFriendsAsync fetches the list including the new friend.
        _memoryCache.ClearCache(CacheKeys.Friends);
        return friend;
    }

    public async Task<bool> DeleteFriendAsync(FriendEntity friend)
    {
        var deleted = await _apiService.DeleteFriend(friend.Id);
        _memoryCache.ClearCache(CacheKeys.Friends);
        return deleted;
    }

    #endregion

    #region Account and content

    public Task<MarketingPreferencesModel> GetMarketingPreferencesAsync() => _apiService.GetMarketingPreferencesAsync();
    public Task<MarketingPreferencesModel> SaveMarketingPreferencesAsync(MarketingPreferencesModel preferences) => _apiService.SaveMarketingPreferencesAsync(preferences);
    public Task SupportRequestAsync(SupportInputModel input) => _apiService.SupportRequestAsync(input);

    public Task<DocumentsResponseModel> GetDocumentsAsync()
        => CachedAsync(CacheKeys.Documents.ToString(), false, LongExpiry, _apiService.GetDocumentsAsync);

    public Task<RssListModelModel> GetServiceUpdatesAsync()
        => CachedAsync($"{CacheKeys.ServiceUpdates}_{RegionName}", false, ShortExpiry, () => _apiService.GetServiceUpdatesAsync(RegionName));

    public Task<FeedConfigurationModel<NewsItemModel>> GetNewsUpdatesAsync()
        => CachedAsync(StorageHelper.KEY_NEWS_UPDATES, false, LongExpiry, _apiService.GetNewsUpdatesAsync);

    #endregion
}
