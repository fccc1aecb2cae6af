/*
 * Shows ticket groups and lets the user act on them. The page binds to an injected view model,
 * which loads the groups into Items and can join a group either by request or with the typed Code.
 * A successful join replaces the matching item with the one the service returns. Viewing a group
 * navigates to the BuyGroupTickets route with its id. IsBusy keeps the two join commands from
 * overlapping.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;

namespace PelriTia.Views.Tickets;

public partial class GroupTicketsPage : ContentPage
{
	public GroupTicketsPage(GroupTicketsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}

public partial class GroupTicketsViewModel : BaseViewModel
{
    [ObservableProperty]
    string code;
    public ObservableCollection<GroupResponseItem> Items { get; set; } = new();
    public GroupTicketsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // The command always loads with force set to true, while OnAppearing loads with false.
        GetGroupTicketsCommand = new AsyncRelayCommand(() => { return GetGroupTicketsCommandAsync(true); });
        RequestAccessCommand = new AsyncRelayCommand<int>(RequestAccessCommandAsync);
        RequestAccessByCodeCommand = new AsyncRelayCommand<int>(RequestAccessByCodeCommandAsync);
        ViewTicketCommand = new AsyncRelayCommand<int>(ViewTicketsCommandAsync);
    }

    async Task ViewTicketsCommandAsync(int groupId)
    {
        // The group id reaches the target route under the key GroupId.
        await navigationService.GoToAsync("BuyGroupTickets", new Dictionary<string, object>() { ["GroupId"] = groupId });
    }
    async Task RequestAccessCommandAsync(int groupId)
    {
        // IsBusy is shared with the join-by-code command, so a second join tap while one is
        // running is dropped, not queued.
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            var result = await dataManagementService.JoinGroupByRequest(groupId);

            // The bound collection is changed on the main thread. Assigning by index replaces the
            // row in place instead of reloading the list.
            MainThread.BeginInvokeOnMainThread(()=> {
                var item = Items.First(x => x.Id == result.Id);
                Items[Items.IndexOf(item)] = result;

            });

        }
        catch (Exception ex)
        {
            await HandleException(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
    async Task RequestAccessByCodeCommandAsync(int groupId)
    {
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            // The call sends whatever Code holds at the moment it runs.
            var result = await dataManagementService.JoinGroupByCode(groupId,Code);
            MainThread.BeginInvokeOnMainThread(()=> {
                var item = Items.First(x => x.Id == result.Id);
                Items[Items.IndexOf(item)] = result;
            });
        }
        catch (Exception ex)
        {
            await HandleException(ex);
        }
        finally
        {
            IsBusy = false;

        }
    }
    async Task GetGroupTicketsCommandAsync(bool force = false)
    {
        try
        {
            
            try
            {
                var groups = await dataManagementService.GetTicketGroupsAsync(force);

                MainThread.BeginInvokeOnMainThread(() => {
                    // The whole list is cleared and refilled after the fetch completes.
                    Items.Clear();
                    groups.Objects.ForEach(x => Items.Add(x));
                    
                });
            }
            catch (Exception ex)
            {
                await HandleException(ex);
            }
        }
        finally
        {
            // IsRefreshing is reset whether the load succeeded or failed. IsBusy is never set
            // here, so a load can run alongside a join.
            IsRefreshing = false;
        }
    }
    public IAsyncRelayCommand GetGroupTicketsCommand { get; }
    public IAsyncRelayCommand<int> RequestAccessCommand { get; }
    public IAsyncRelayCommand<int> RequestAccessByCodeCommand { get; }
    public IAsyncRelayCommand<int> ViewTicketCommand { get; }

    internal override async Task OnAppearing()
    {
        // The load starts on the thread pool and is not awaited, so OnAppearing returns at once.
        _ = Task.Run(() => GetGroupTicketsCommandAsync(false));
    }
    internal override async Task OnDisappearing()
    {
        await Task.CompletedTask;
    }

    
}
