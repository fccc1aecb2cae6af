/*
 * Shows the user's bookings for a date range and keeps them grouped by booking type. Each load
 * asks dataManagementService for bookings in CurrentDate, converts them and assigns Items. The
 * Items change handler then rebuilds GroupedItems on the main thread. The page starts in the
 * active view, which runs from today to one year ahead, and a popup lets the user switch to one of
 * 37 recent months. While any booking is pending, a 30-second countdown triggers another load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views._Controls;
using PelriTia.Views.Authentication;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PelriTia.Views.Bookings;

public partial class MyBookingsViewModel : BaseBookingsViewModel
{
    public CountdownViewModel RetryCountdown { get; set; } = new CountdownViewModel("");

    [ObservableProperty]
    public List<BookingViewModelBase> items = [];

    [ObservableProperty]
    public Tuple<DateTime, DateTime> currentDate;

    public IAsyncRelayCommand GetCommand { get; }

    public IAsyncRelayCommand ChooseDateRangeCommand { get; }

    public IAsyncRelayCommand ResetDateRangeCommand { get; }

    public IAsyncRelayCommand<int> SelectedItemCommand { get; }

    public ObservableCollection<GroupedItemsList> GroupedItems { get; set; } = [];

    /// <summary>
    /// One (first day, last day) pair per month. The current month comes first and the month 36
    /// months earlier comes last.
    /// </summary>
    private List<(DateTime, DateTime)> DateSpans;

    [ObservableProperty]
    private bool showingActive;

    public MyBookingsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        GetCommand = new AsyncRelayCommand(() => GetCommandAsync(true));
        ChooseDateRangeCommand = new AsyncRelayCommand(ChooseDateRangeCommandAsync);
        ResetDateRangeCommand = new AsyncRelayCommand(ResetDateRangeCommandAsync);
        SelectedItemCommand = new AsyncRelayCommand<int>(SelectedItemCommandAsync);

        // Generate date spans for the current month and the 36 months before it, newest first
        DateSpans = Enumerable.Range(-36, 37).Select(m =>
        {
            var now = DateTime.UtcNow;
            var firstDaySelectedMonth = new DateTime(now.Year, now.Month, 1).AddMonths(m);
            // Moving one month ahead and one day back gives the last day of the month, so a month
            // beginning on the 1st ends on the day before the next 1st.
            var lastDaySelectedMonth = firstDaySelectedMonth.AddMonths(1).AddDays(-1);
            // The current month is cut off at today, so it never reaches into the future.
            if (lastDaySelectedMonth > DateTime.Today) lastDaySelectedMonth = DateTime.Today;
            return (firstDaySelectedMonth, lastDaySelectedMonth);
        }).Reverse().ToList();

        ResetMonth();
    }

    private async Task ResetDateRangeCommandAsync()
    {
        ResetMonth();
    }

    private async Task ResetMonth()
    {
        // The active view is not a calendar month; it spans today to the same date next year.
        CurrentDate = Tuple.Create(DateTime.Now.Date, DateTime.Now.Date.AddYears(1));
        ShowingActive = true;
        await GetCommandAsync();
    }

    private async Task ChooseDateRangeCommandAsync()
    {
        // Each span is shown by month name and grouped under its year, and it can be searched as
        // "month year". The span whose start equals the current range start is highlighted. Value
        // holds the tuple itself so the chosen span can be cast back afterwards.
        var result = (await popupService.ShowPopupAsync<PickerPopupViewModel, PickerSearchModel?>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
        {
            {"PlaceHolder", "Search by year or month" },
            {"Items", DateSpans.Select(x => new PickerSearchModel
            {
                DisplayName = x.Item1.ToString("MMMM"),
                Id = x.Item1.ToString(),
                Value = x,
                SearchString = x.Item1.ToString("MMMM yyyy"),
                Group = x.Item1.Year.ToString(),
                IsHighlighted = x.Item1 == CurrentDate.Item1
            }).ToList()
            }
        })).Result;

        // A chosen month replaces the range and leaves the active view; a null result keeps
        // everything as it was.
        if (result != null)
        {
            var span = ((DateTime, DateTime))result.Value;
            CurrentDate = Tuple.Create(span.Item1, span.Item2);
            ShowingActive = false;
            await GetCommandAsync();
        }
    }

    private async Task SelectedItemCommandAsync(int bookingId)
    {
        await navigationService.GoToAsync("Booking",new Dictionary<string, object>
        {
            {"Id", bookingId }
        }, true);
    }

    internal override async Task OnAppearing()
    {
        _ = Task.Run(() =>
        {
            // Setting Items to null empties GroupedItems through the change handler before fresh
            // data arrives.
            Items = null;

            GetCommandAsync();
            navigationService.SetActionMenuItems(DynamicMenuKey.CreateBooking, DynamicMenuKey.RedeemBooking);
        });
    }

    internal override Task OnDisappearing()
    {
        RetryCountdown.Reset();
        return base.OnDisappearing();
    }

    public async Task GetCommandAsync(bool forceRefresh = false)
    {
        // Overlapping requests are dropped rather than queued, so a countdown or appearing reload
        // that arrives during a load does nothing.
        if (IsBusy)
            return;

        try
        {
            IsBusy = true;

            var bookings = await dataManagementService.GetBookingsAsync(CurrentDate.Item1, CurrentDate.Item2, forceRefresh);
            // Assigning Items raises OnItemsChanged, which regroups the list for display.
            Items = bookings.Select(BookingViewModelBase.Convert).ToList()!;

            if (Items.Any(x => x.Status == BookingStatus.Pending))
            {
                // The callback reloads the list after 30 seconds. Because each reload checks
                // again, the cycle continues for as long as pending bookings remain.
                RetryCountdown.SetExpiry(DateTime.Now.AddSeconds(30), CountdownExpiredCallback());
            }
        }
        catch (Exception ex)
        {
            // Any failure while loading or converting is reported with the booking-not-found
            // messages.
            await HandleException(ex,
               ErrorResources.BookingNotFound,
               ErrorResources.BookingNotFoundTitle);
        }
        finally
        {
            // Both flags are cleared even on failure, so the next load is not blocked and the
            // refresh indicator stops.
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    private Func<Task>? CountdownExpiredCallback()
    {
        return new Func<Task>(() => 
        { 
            GetCommandAsync();
            return Task.CompletedTask;
        });
    }

    private void UpdateGroupedItems()
    {
        // Items can be set from a background task started in OnAppearing, so changes to the bound
        // collection are marshalled to the main thread.
        MainThread.BeginInvokeOnMainThread(() => 
        { 
            GroupedItems.Clear();
            if (Items == null)
                return;

            foreach (var group in Items.GroupBy(x => x.BookingType))
            {
                // Only request bookings get a localized heading; every other type gets an empty
                // group name.
                var groupName = group.Key == BookingType.Request ? AppResources.PickupRequests : string.Empty;
                GroupedItems.Add(new GroupedItemsList(groupName, group));
            }
        });
    }

    partial void OnItemsChanged(List<BookingViewModelBase> value)
    {
        UpdateGroupedItems();
    }
}
