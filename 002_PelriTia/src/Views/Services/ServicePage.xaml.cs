namespace PelriTia.Views.Services;

public partial class ServicePage : ContentPage
{
    public ServicePage(ServiceViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // The view model scrolls the stop list to the tracked bus or a tapped stop; null or -1
        // (no such stop) leaves it where it is.
        vm.ScrollTo = index => MainThread.BeginInvokeOnMainThread(() =>
        {
            if (index is int i && i >= 0 && i < vm.Items.Count)
                StopList.ScrollTo(i, position: ScrollToPosition.Center, animate: true);
        });
    }
}
