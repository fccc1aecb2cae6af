/*
 * Loads service alerts from an RSS feed into a page-level list, filters them by the state picked
 * in a selector, and binds the result to the list view. Each load, toggle and selector change runs
 * ApplyFilters, which rebuilds the filtered list, runs MarkImportantServices to trim descriptions
 * and set importance flags, then rebinds the view. The toolbar toggle saves or deletes an alert
 * through the notification repository, matching alerts by title. Descriptions are shortened in
 * place on the shared service objects, so originalDescriptions keeps the feed text for later
 * filters to start from.
 */
namespace PelriTia.Views.Notifications;

using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core.Extensions;
using Models;
using PelriTia.Extensions;
using PelriTia.Services;
using PelriTia.Utils;
using ViewModels.Notifications;

public partial class NotificationsPage
{
    /// <summary>
    /// Stored stop selection, read when the page is built and again on every OnAppearing; it is the
    /// state to match when the selector is on "All".
    /// </summary>
    private string allSelectedState = Preferences.Get(PreferenceKeys.SelectedStops, string.Empty);

    /// <summary>
    /// Every alert loaded or added, unfiltered; the list view is only ever given filtered copies of
    /// it.
    /// </summary>
    private ObservableCollection<NotificationItem> notifications = new();

    // Each affected service's description as the feed sent it, before any state shortened it.
    private readonly Dictionary<object, string?> originalDescriptions = new();

    /// <summary>
    /// Cleared and set back around each reload in OnAppearing.
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// "All" and "None" keep every item, and any other value keeps only items with a matching
    /// affected service; it stays empty until the selector changes.
    /// </summary>
    public string SelectedState = string.Empty;

    public NotificationsPage()
    {
        this.InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // LoadRssFeed returns at its first await, so the finally block runs while the feed may
            // still be loading.
            this.isInitialized = false;

            this.allSelectedState = Preferences.Get(PreferenceKeys.SelectedStops, string.Empty);

            this.LoadRssFeed();
        }
        finally
        {
            this.isInitialized = true;
        }
    }

    private async void LoadRssFeed()
    {
        // The loop changes the bound collection and the view, so the whole feed read runs on the
        // main thread; any failure ends the load and is shown as an alert.
        await MainThread.InvokeOnMainThreadAsync(
            async () =>
            {
                try
                {
                    var rssService = new RssService();

                    var fromDb = await App.NotificationItemRepo.GetAllAsync();

                    await foreach (var rssModelModel in rssService.GetDMSRssSummary())
                    {
                        // Title is the identity key: an alert already listed, from an earlier
                        // appearance or a toggle, is not added again.
                        if (this.notifications.Any(n =>
                                n.Details?.ServiceUpdate?.Title == rssModelModel.Title))
                        {
                            continue;
                        }

                        var item = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Details = new()
                            {
                                ServiceUpdate = rssModelModel,
                            }
                        };

                        this.notifications.ForceAdd(item);

                        // Filtering after each item lets the view fill in as the feed streams.
                        this.ApplyFilters();
                    }
                }
                catch (Exception e)
                {
                    await Shell.Current.DisplayAlert("Error", e.Message, "Ok");
                }
            });
    }

    private async void AddNotificationClicked(object? sender, EventArgs e)
    {
        if (sender is not ToolbarItem { BindingContext: RssModelModel serviceUpdate })
        {
            return;
        }

        // Tapping toggles by title: an unknown alert is saved and listed, and a known one is
        // deleted from the repository and the list.
        var matchingItem = this.notifications
            .FirstOrDefault(x => x.Details?.ServiceUpdate?.Title == serviceUpdate.Title);

        if (matchingItem == null)
        {
            var newItem = new NotificationItem
            {
                Date = DateTime.Now,
                Details = new NotificationItemMetaData
                {
                    ServiceUpdate = serviceUpdate
                }
            };

            await App.NotificationItemRepo.SaveItemAsync(newItem);

            this.notifications.ForceAdd(newItem);

            this.ApplyFilters();
        }
        else
        {
            await App.NotificationItemRepo.DeleteItemAsync(matchingItem);

            this.notifications.Remove(matchingItem);

            this.ApplyFilters();
        }

        // Runs after either branch, committing the save or the delete.
        await App.Database.SaveChangesAsync();
    }

    private void StateFilterChanged(object? sender, EventArgs e)
    {
        this.ApplyFilters();
    }

    private void RssQueryStateChanged(object? sender, EventArgs e)
    {
        if (this.rssQueryState is null)
        {
            return;
        }

        // A missing or non-string selection falls back to "All".
        this.SelectedState = this.rssQueryState.SelectedItem is string state ? state : "All";

        this.ApplyFilters();
    }

    private void ApplyFilters()
    {
        // Example: with "Utah" selected, an item is kept only if one of its affected services has
        // "Utah" in IsRouteAffected; a null anywhere in the chain counts as no match.
        var filteredNotifications = this.notifications
            .Where(n => this.SelectedState == "All" ||
                        this.SelectedState == "None" ||
                        (n.Details?.ServiceUpdate?.AffectedServices?.Any(service =>
                            service.IsRouteAffected.Contains(this.SelectedState)) ?? false))
            .ToList();

        this.MarkImportantServices(filteredNotifications);

        // Clearing the source before assigning the new list makes the view drop its old items and
        // rebind.
        this.rssView.ItemsSource = null;

        this.rssView.ItemsSource = filteredNotifications;

        // "None" still shows the unfiltered list, with the empty label made visible as well.
        this.EmptyLbl.IsVisible = this.SelectedState == "None";
    }

    private void MarkImportantServices(List<NotificationItem> filteredNotifications)
    {
        // Example: "Utah" becomes "UTAH"; "All" uses the stored stop selection as it is.
        var selectedState = this.SelectedState == "All" ? this.allSelectedState : this.SelectedState.ToUpper();

        var userDefiniedServiceImportance = UserDefiniedServiceImportanceSettingModel.Load().Notifications;

        // Descriptions are trimmed first, so the regex scan below sees the shortened text.
        this.AttachNotificationDescription(filteredNotifications, selectedState);

        // With the user setting off, any item touching "Utah" or "Idaho" is important; with it on,
        // only items touching the selected state. Flags are only ever set to true here, so a flag
        // set by an earlier filter stays.
        if (!userDefiniedServiceImportance)
        {
            filteredNotifications
                .Where(n =>
                    n.Details?.ServiceUpdate?.AffectedServices?.Any(n => n.IsRouteAffected.Contains("Utah")) == true ||
                    n.Details?.ServiceUpdate?.AffectedServices?.Any(
                        n => n.IsRouteAffected.Contains("Idaho")) == true)
                .ForEach(notification =>
                {
                    if (notification.Details?.ServiceUpdate is not null)
                    {
                        notification.Details.ServiceUpdate.ImportantService = true;
                    }
                });
        }
        else
        {
            filteredNotifications.Where(n =>
                    n.Details?.ServiceUpdate?.AffectedServices?.Any(n => n.IsRouteAffected.Contains(selectedState)) ==
                    true)
                .ForEach(notification =>
                {
                    if (notification.Details?.ServiceUpdate is not null)
                    {
                        notification.Details.ServiceUpdate.ImportantService = true;
                    }
                });
        }

        // Runs after both branches, so only items still not important are scanned.
        SetImportantRssState(filteredNotifications);
        return;

        // Important items, items without affected services and items whose description names the
        // state keep their route flag; the scan goes on with the next item.
        void SetImportantRssState(IEnumerable<NotificationItem> items)
        {
            foreach (var item in items)
            {
                if (item.Details?.ServiceUpdate?.ImportantService is true)
                {
                    continue;
                }

                if (item.Details?.ServiceUpdate?.AffectedServices is not { } services)
                {
                    continue;
                }

                var namesState = false;

                foreach (var service in services.Where(service => service.IsRouteAffected.Contains(selectedState)))
                {
                    var modifiedServicesDescription = service.Description;

                    if (modifiedServicesDescription is null)
                    {
                        continue;
                    }

                    // The state must start at a word boundary and be followed by a boundary or a
                    // non-letter; with "UT", both "UT-12" and "UT5" match but "UTE" does not.
                    var regexMatch = System.Text.RegularExpressions.Regex.IsMatch(modifiedServicesDescription,
                        $@"\b{selectedState}(?=\b|(?=[^a-zA-Z]))");

                    if (regexMatch)
                    {
                        namesState = true;
                        break;
                    }
                }

                // Set only when no affected service description names the state.
                if (!namesState)
                {
                    // Safe to dereference: the affected-services check above only passes when
                    // Details and ServiceUpdate are present.
                    item.Details.ServiceUpdate!.ImportantStateRoute = false;
                }
            }
        }
    }

    private void AttachNotificationDescription(List<NotificationItem> filteredNotifications, string selectedState)
    {
        filteredNotifications
            .ForEach(n =>
            {
                // A service is rewritten when selectedState is "ALL", is a substring of "IDAHO,
                // UTAH" (such as "UTAH" or "IDAHO"), or appears in one of its hubs'
                // DestinationRoutes.
                n.Details?.ServiceUpdate?.AffectedServices?
                    .Where(service =>
                        selectedState == "ALL" ||
                        "IDAHO, UTAH".Contains(selectedState) ||
                        service.AffectedHubs?.Any(hub => hub.DestinationRoutes.Contains(selectedState)) == true)
                    .ForEach(service =>
                    {
                        // Each filter starts from the description as the feed sent it, so text cut
                        // for one state comes back for a selection that keeps the full text.
                        this.originalDescriptions.TryAdd(service, service.Description);
                        service.Description = this.NormalizeDescriptionStateName(this.originalDescriptions[service], selectedState);
                    });
            });
    }

    private string? NormalizeDescriptionStateName(string? description, string selectedState)
    {
        // The replacements run in this order on every call; a null description stays null.
        description = description?.Replace("Route 0", "X_Route X");

        description = description?.Replace("Idaho", "ID");

        description = description?.Replace("Utah", "UT");

        // Only the exact values "UTAH, IDAHO" and "ALL" keep the full text.
        if (selectedState is "UTAH, IDAHO" or "ALL")
        {
            return description;
        }

        // Any other state cuts the text at the first run of twelve underscores, compared
        // ordinally. Example: "UT closed ____________ details" becomes "UT closed ". An index of 0
        // or 1, or no match (-1), leaves the text whole.
        var index = description?.IndexOf("____________", StringComparison.Ordinal);

        if (index > 1)
        {
            description = description?[..(int)index!];
        }

        return description;
    }

    /// <summary>
    /// Shows a fixed explanation of the Important box and changes no state.
    /// </summary>
    private async void HowRssWorks(object? sender, EventArgs e)
    {
        await Shell.Current.DisplayAlert("How This Works",
            "Selecting an 'Important' box will refresh your page and move it to the top of your view area.",
            "Ok");
    }
}
