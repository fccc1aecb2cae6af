/*
 * Shows a picker popup bound to the given view model, and centers its list on the item carried by
 * the first scroll-to-item message it receives.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using Microsoft.Maui.ApplicationModel;

namespace PelriTia.Views._Controls;

public partial class PickerPopup : Popup<PickerSearchModel>
{
    public PickerPopup(PickerPopupViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;

        WeakReferenceMessenger.Default.Register<PickerPopup, ScrollToItemMessage>(this, async (r, m) =>
        {
            // Unregistering first means later messages are ignored, so the scroll runs at most
            // once per popup.
            WeakReferenceMessenger.Default.Unregister<ScrollToItemMessage>(r);

            await Task.Delay(1);

            // The scroll is queued on the main thread because it touches the collection view.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var collection = FindByName("collection") as CollectionView;
                    // If no element named "collection" exists, nothing scrolls.
                    collection?.ScrollTo(m.Value, position: ScrollToPosition.Center, animate: false);
                }
                catch(Exception)
                {
                }
                
            });
        });
    }
}
