/*
 * Shows the services page bound to its view model and, while the page is visible, centers the
 * collection named "collection" on any item sent in a scroll-to-item message. The listener is
 * added on appearing and removed on disappearing.
 */
namespace PelriTia.Views.Services;
using CommunityToolkit.Mvvm.Messaging;
using static PelriTia.Models.WeakReferenceMessages;

public partial class ServicesPage : ContentPage
{
    public ServicesPage(ServicesViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The messenger rejects a second registration of the same recipient for the same message
        // type, so the Unregister below is what lets this run again on each appearance.
        WeakReferenceMessenger.Default.Register<ScrollToItemMessage>(
            this,
            async (r, m) =>
            {
                //Push the scrolling to the main thread
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // If no CollectionView has that name, the message is ignored; any
                        // exception from scrolling is discarded.
                        if (this.FindByName("collection") is CollectionView collectionView)
                            collectionView.ScrollTo(m.Value, position: ScrollToPosition.Center, animate: true);
                    }
                    catch (Exception) { }
                });
            });

    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        WeakReferenceMessenger.Default.Unregister<ScrollToItemMessage>(this);
    }
}
