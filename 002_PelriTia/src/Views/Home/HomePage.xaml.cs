/*
 * Lets the user resize a bottom panel by dragging and keeps a separate handle view at the panel's
 * top edge. Each pan step changes the panel's HeightRequest within fixed limits, and the handle
 * moves once the drag ends. A wrapper resize resets the upper limit and animates the panel.
 */
using PelriTia.Controls;

namespace PelriTia.Views.Home;

public partial class HomePage : ContentPage
{
    /// <summary>
    /// Upper drag limit, replaced by the wrapper height on each resize.
    /// </summary>
    private double _maxHeight = 600;
    private const double MIN_HEIGHT = 40;
    private double _lastPanY;
    private double _currentHeight;

    // The parameterless constructor (HomePage.Bindings.cs) loads the page and sets its bindings.
    public HomePage(HomeViewModel vm) : this()
    {
        BindingContext = vm;
    }

    private void OnBottomPanelPanUpdated(object sender, PanUpdatedEventArgs e)
    {
        switch (e.StatusType)
        {
            case GestureStatus.Started:
                _lastPanY = e.TotalY;
                _currentHeight = BottomPanel.Height;
                break;

            case GestureStatus.Running:
                // TotalY is cumulative, so this yields only the latest step: dragging up 20 units
                // gives -20, growing the panel by 20.
                var deltaY = e.TotalY - _lastPanY;
                _lastPanY = e.TotalY;

                var newHeight = _currentHeight - deltaY;
                newHeight = Math.Clamp(newHeight, MIN_HEIGHT, _maxHeight);

                BottomPanel.HeightRequest = newHeight;
                _currentHeight = newHeight;
                break;

            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                Dispatcher.Dispatch(async () =>
                {
                    // Yielding lets layout run first, so BottomPanel.Y reflects the new height.
                    await Task.Yield();
                    RealHandle.TranslationY = BottomPanel.Y;
                });
                break;
        }
    }

    private void BottomPanel_Loaded(object sender, EventArgs e)
    {
    }

    private void Wrapper_SizeChanged(object sender, EventArgs e)
    {
        Dispatcher.Dispatch(async () =>
        {
            await Task.Yield();
            _maxHeight = Wrapper.Height;
            // MIN_HEIGHT acts as a percentage here: a 600-high wrapper gives 240, so the panel
            // animates to 360.
            var minHeight = _maxHeight / 100 * MIN_HEIGHT;
            RealHandle.TranslationY = minHeight;
            var maxHeight = _maxHeight - minHeight;

            BottomPanel.Animate("HeightRequest", input => { BottomPanel.HeightRequest = input; }, BottomPanel.Height, maxHeight, 16, 1000, Easing.SpringOut);
        });
    }
}
