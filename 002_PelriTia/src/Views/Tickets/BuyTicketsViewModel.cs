using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views._Controls;
using PelriTia.Views.Messaging;

namespace PelriTia.Views.Tickets;

/// <summary>
/// The ticket catalogue of the stored region, or of one ticket group when opened as BuyGroupTickets
/// with a GroupId. Tags narrow the list on the server; the search narrows it by name on the phone.
/// </summary>
public partial class BuyTicketsViewModel : BaseViewModel, IQueryAttributable
{
    private readonly IAPIService apiService;
    private int? groupId;
    private string[] tags = [];
    private List<TicketViewModel> Items = [];
    private int loads;

    [ObservableProperty]
    string searchString;

    [ObservableProperty]
    string filterText;

    /// <summary>
    /// True when every ticket listed has a single fare: each card is then that fare, priced and
    /// bought at once; otherwise a card opens the ticket's fares.
    /// </summary>
    [ObservableProperty]
    bool hasSplitFares;

    [ObservableProperty]
    List<TicketViewModel> filteredItems = [];

    public IAsyncRelayCommand GetTicketsCommand { get; }
    public IRelayCommand<string> SearchCommand { get; }
    public IAsyncRelayCommand FilterCommand { get; }
    public IAsyncRelayCommand ClearFilterCommand { get; }
    public IAsyncRelayCommand GoToCartCommand { get; }
    public IAsyncRelayCommand GoToBusPassCommand { get; }
    public IAsyncRelayCommand<string> ShowTermsCommand { get; }
    public IAsyncRelayCommand<TicketViewModel> ItemSelectedCommand { get; }

    public BuyTicketsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        apiService = serviceProvider.GetRequiredService<IAPIService>();
        GetTicketsCommand = new AsyncRelayCommand(GetTicketsCommandAsync);
        SearchCommand = new RelayCommand<string>(x => SearchString = x);
        FilterCommand = new AsyncRelayCommand(FilterCommandAsync);
        ClearFilterCommand = new AsyncRelayCommand(() => ApplyFilter(null, []));
        GoToCartCommand = new AsyncRelayCommand(() => navigationService.GoToAsync("Cart"));
        GoToBusPassCommand = new AsyncRelayCommand(() => navigationService.GoToUrl(ConfigurationService.GetString(IFirebaseConfigService.url_portal)));
        ShowTermsCommand = new AsyncRelayCommand<string>(terms => popupService.ShowPopupAsync<GenericMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions,
            new Dictionary<string, object> { { "Title", AppResources.TermsAndConditions }, { "Message", terms ?? "" }, { "Button", AppResources.Close } }));
        ItemSelectedCommand = new AsyncRelayCommand<TicketViewModel>(ItemSelectedCommandAsync);
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        groupId = query.GetValue<int?>("GroupId");
    }

    private async Task GetTicketsCommandAsync()
    {
        try
        {
            IsBusy = true;
            var load = ++loads;
            var region = StorageHelper.Region?.Name;
            var tickets = groupId is int id
                ? await apiService.GetGroupTickets(id, 100, 0, null, region, tags, null)
                : await apiService.GetTickets(100, 0, null, region, tags, null);

            // A later load (another filter, or the page appearing again) has the newer list.
            if (load != loads)
                return;

            HasSplitFares = tickets.Objects.All(x => x.Fares.Count() == 1);
            Items = HasSplitFares
                ? tickets.Objects.SelectMany(TicketViewModel.Convert).ToList()
                : tickets.Objects.Select(TicketViewModel.ConvertToFares).ToList();
            OnSearchStringChanged(SearchString);
        }
        catch (Exception ex)
        {
            await HandleException(ex, ErrorResources.CannotGetTicket, ErrorResources.CannotGetTicketTitle);
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    partial void OnSearchStringChanged(string value)
    {
        FilteredItems = string.IsNullOrEmpty(value) ? Items : Items.Where(x => x.Name.Contains(value, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    /// <summary>
    /// Offers the region's tags grouped by filter; the chosen one replaces the current filter.
    /// </summary>
    private async Task FilterCommandAsync()
    {
        try
        {
            var filters = await apiService.GetTags(StorageHelper.Region?.Name, null);
            var result = (await popupService.ShowPopupAsync<PickerPopupViewModel, PickerSearchModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
            {
                { "PlaceHolder", AppResources.Filter },
                { "Items", filters.Objects.SelectMany(f => f.Objects.Select(o => new PickerSearchModel
                    {
                        Id = o.Value,
                        Value = o.Value,
                        DisplayName = o.Title,
                        SearchString = o.Title,
                        Group = f.Title,
                        IsHighlighted = tags.Contains(o.Value)
                    })).ToList() }
            })).Result;

            if (result != null)
                await ApplyFilter(result.DisplayName, [(string)result.Value]);
        }
        catch (Exception ex)
        {
            await HandleException(ex);
        }
    }

    private Task ApplyFilter(string text, string[] values)
    {
        FilterText = text;
        tags = values;
        return GetTicketsCommandAsync();
    }

    /// <summary>
    /// A fare card goes to the cart, or is claimed when free; a ticket card opens its fares.
    /// </summary>
    private async Task ItemSelectedCommandAsync(TicketViewModel ticket)
    {
        if (IsBusy || ticket == null)
            return;

        if (HasSplitFares)
            await AddTicketToCartOrPayFree(ticket);
        else
            await navigationService.GoToAsync("TicketDetail", new Dictionary<string, object> { { "Details", ticket } });
    }

    internal override async Task OnAppearing()
    {
        _ = GetTicketsCommandAsync();
    }

    internal override Task OnDisappearing() => Task.CompletedTask;
}
