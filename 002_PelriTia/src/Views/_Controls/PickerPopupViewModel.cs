/*
 * Backs a searchable picker popup. Navigation query parameters supply the placeholder text and the
 * item list, and then a highlighted item, if there is one, is broadcast so the view can scroll to
 * it. Changing Query or Items raises change notification for FilteredGroupedItems, which is
 * rebuilt on every read by filtering and grouping. Selecting an item closes the popup and passes
 * that item back, while the close command closes it without a result.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Views._Controls;

public partial class PickerPopupViewModel : BaseViewModel, IQueryAttributable
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FilteredGroupedItems))]
    public string query;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FilteredGroupedItems))]
    public List<PickerSearchModel> items;

    public IAsyncRelayCommand<PickerSearchModel> ItemSelectedCommand { get; }
    public IAsyncRelayCommand CloseCommand { get; }

    [ObservableProperty]
    public string placeHolder = "Search";
    public PickerPopupViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        ItemSelectedCommand = new AsyncRelayCommand<PickerSearchModel>(ItemSelectedCommandAsync);
        CloseCommand = new AsyncRelayCommand(async () => await popupService.ClosePopupAsync(Shell.Current));
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        PlaceHolder = DictionaryHelper.GetValue<string>(query, "PlaceHolder");
        Items = DictionaryHelper.GetValue<List<PickerSearchModel>>(query, "Items");
        // This runs after Items is assigned, so it searches the newly supplied list.
        Highlight();
    }
    public List<GroupedItemsList<PickerSearchModel>> FilteredGroupedItems
    {
        get
        {
            if (Items == null)
                return new List<GroupedItemsList<PickerSearchModel>>();
            // Matching ignores case on both sides, so Query "ab" keeps an item whose SearchString
            // is "Tab". A null or empty Query keeps every item.
            var preparedItems = !string.IsNullOrEmpty(Query) ? Items.Where(x => x.SearchString.ToLower().Contains(Query.ToLower())) : Items;

            // GroupBy orders groups by the first appearance of each Group value, and entries with
            // a null Group share one group.
            return preparedItems
                .GroupBy(x => x.Group,
                         x => x)
                .Select(x => new GroupedItemsList<PickerSearchModel>(x.Key, x))
                .ToList();
        }
    }

    async Task ItemSelectedCommandAsync(PickerSearchModel model)
    {
        popupService.ClosePopupAsync(Shell.Current, model);
    }

    internal override Task OnAppearing() => Task.CompletedTask;
    internal override Task OnDisappearing() => Task.CompletedTask;
    internal void Highlight()
    {
        // Only the first highlighted item is used. Null Items or no highlighted item sends
        // nothing.
        var item = Items?.FirstOrDefault(x => x.IsHighlighted);
        if (item is null)
            return;
        WeakReferenceMessenger.Default.Send(new ScrollToItemMessage(item));
    }
}
