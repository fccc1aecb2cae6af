/*
 * Hosts the picker popup. When it is constructed it subscribes to scroll messages, and each
 * message centres the collection view on its item with animation.
 */
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Views._Controls;

public partial class PickerSelectionPopup : Popup
{
    public PickerSelectionPopup(PickerPopupViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        WeakReferenceMessenger.Default.Register<ScrollToItemMessage>(this, OnScrollToItem);
    }

    void OnScrollToItem(object sender, ScrollToItemMessage data)
    {
        _collectionView.ScrollTo(data.Value, position: ScrollToPosition.Center, animate: true);
    }
}
