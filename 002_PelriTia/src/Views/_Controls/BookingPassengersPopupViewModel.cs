/*
 * Backs a popup that edits a list of passenger-type entries. The list arrives through navigation
 * query attributes into Items. Done closes the popup and returns that list as its result, while
 * Close dismisses it with no result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Views._Controls;

public partial class BookingPassengersPopupViewModel : BaseViewModel, IQueryAttributable
{
    [ObservableProperty]
    public List<PassengerTypeEditViewModel> items;

    public IAsyncRelayCommand DoneCommand { get; }
    public IAsyncRelayCommand CloseCommand { get; }
     
    public BookingPassengersPopupViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        DoneCommand = new AsyncRelayCommand(DoneCommandAsync);
        CloseCommand = new AsyncRelayCommand(async () =>
        {
            await popupService.ClosePopupAsync(Shell.Current);
        });

    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The query key is nameof(Items), so the caller must store the list under "Items".
        Items = DictionaryHelper.GetValue<List<PassengerTypeEditViewModel>>(query, nameof(Items));
    }
    async Task DoneCommandAsync()
    {
        // Returning Items hands the entries, with any edits, back to whoever opened the popup.
        await popupService.ClosePopupAsync(Shell.Current, Items);
    }

    internal override Task OnAppearing()
    {
        return Task.CompletedTask;
    }
    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }
}
