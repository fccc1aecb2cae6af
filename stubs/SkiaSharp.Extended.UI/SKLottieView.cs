// Stand-in for SkiaSharp.Extended.UI.Controls.SKLottieView (package SkiaSharp.Extended.UI.Maui): a Lottie view that draws nothing.
namespace SkiaSharp.Extended.UI.Controls;

/// <summary>
/// Holds the animation's settings. Nothing is drawn, so an animation that is switched on and does
/// not repeat forever (RepeatCount -1) has played to its end on the next turn of the dispatcher.
/// </summary>
public class SKLottieView : View
{
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(SKLottieImageSource), typeof(SKLottieView));

    public static readonly BindableProperty RepeatCountProperty =
        BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(SKLottieView), 0);

    public static readonly BindableProperty IsAnimationEnabledProperty =
        BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(SKLottieView), true,
            propertyChanged: (bindable, _, newValue) =>
            {
                if ((bool)newValue)
                    ((SKLottieView)bindable).Play();
            });

    public SKLottieImageSource Source
    {
        get => (SKLottieImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public int RepeatCount
    {
        get => (int)GetValue(RepeatCountProperty);
        set => SetValue(RepeatCountProperty, value);
    }

    public bool IsAnimationEnabled
    {
        get => (bool)GetValue(IsAnimationEnabledProperty);
        set => SetValue(IsAnimationEnabledProperty, value);
    }

    public event EventHandler AnimationCompleted;

    void Play()
    {
        if (RepeatCount == -1)
            return;

        Dispatcher.Dispatch(() =>
        {
            if (IsAnimationEnabled)
                AnimationCompleted?.Invoke(this, EventArgs.Empty);
        });
    }
}
