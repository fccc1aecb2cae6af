/*
 * Counts down to an expiry time on a one-second dispatcher timer and exposes the remaining time as
 * a TimeSpan, fraction, percentage, humanized text and colour for binding. SetExpiry sets the
 * baseline duration and starts the timer, and each tick subtracts one second and recomputes the
 * derived values. At zero the timer stops, the stored callback runs with its failures sent as
 * ExceptionMessage, and the view model sends itself through the messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Humanizer;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Services;

public partial class CountdownViewModel : ObservableObject
{
    [ObservableProperty]
    private TimeSpan timeRemaining = TimeSpan.Zero;

    [ObservableProperty]
    double percentRemaining;

    [ObservableProperty]
    double doubleRemaining;

    /// <summary>
    /// Baseline the fractions are measured against; once positive, SetExpiry keeps it, and only
    /// UpdateExpiry or Reset replace it.
    /// </summary>
    private TimeSpan OriginalDuration = TimeSpan.Zero;

    [ObservableProperty]
    string stringRemaining = string.Empty;

    string StringAppend;

    private IDispatcherTimer timer;
    public bool IsExpired { get; private set; }

    [ObservableProperty]
    Color colorIndicator = new();

    readonly Color colorDefault;
    readonly Color colorWarning;
    readonly Color colorDanger;
    public Func<Task>? OnExpired { get; private set; } // parameterless callback
    public CountdownViewModel(string stringAppend = "")
    {
        StringAppend = stringAppend;
        timer = Application.Current!.Dispatcher.CreateTimer();
        timer.Interval = TimeSpan.FromSeconds(1);
        timer.Tick += TimerElapsed;
        timer.Stop();
        // Falls back to ColorPrimary when no ColorHighlight resource is found.
        colorDefault = StyleService.GetResourceValue<Color>("ColorHighlight") ?? StyleService.GetResourceValue<Color>("ColorPrimary")!;
        colorWarning = StyleService.GetResourceValue<Color>("ColorWarning")!;
        colorDanger = StyleService.GetResourceValue<Color>("ColorDanger")!;
    }
    private void TimerElapsed(object? sender, EventArgs e)
    {
        TimeRemaining = TimeRemaining.Subtract(TimeSpan.FromSeconds(1));

        if (TimeRemaining.TotalSeconds <= 0)
        {
            IsExpired = true;
            timer.Stop();

            // Call delegate safely
            if (OnExpired != null)
            {
                try
                {
                    // An asynchronous failure of the callback arrives through this continuation on
                    // the captured synchronization context, while a synchronous throw reaches the
                    // catch below.
                    OnExpired().ContinueWith(t =>
                    {
                        if (t.Exception != null)
                            WeakReferenceMessenger.Default.Send(new ExceptionMessage(t.Exception));
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception ex)
                {
                    WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
                }
            }

            WeakReferenceMessenger.Default.Send(this); // always send after OnExpired()
        }

        // Example: 30 s left of a 100 s baseline gives 0.3 and 30, so the warning colour is used;
        // below 25 it is the danger colour, and at 50 or more the default one.
        DoubleRemaining = TimeRemaining / OriginalDuration;
        PercentRemaining = DoubleRemaining * 100;
        StringRemaining = TimeRemaining.Humanize(maxUnit: Humanizer.TimeUnit.Week, minUnit: Humanizer.TimeUnit.Second, collectionSeparator: ", ", toWords: false) + " " + StringAppend;
        ColorIndicator = PercentRemaining < 50 ?
            PercentRemaining < 25 ? colorDanger :
            colorWarning : colorDefault;
    }
    public void SetExpiry(DateTime? expiryDate, Func<Task> onExpired)
    {
        timer.Stop();
        // A null date goes to Reset instead of starting the timer.
        if (expiryDate is not null)
        {
            var date = expiryDate.GetValueOrDefault();
            // Rescheduling keeps the first baseline, so the percentage stays relative to the
            // original duration.
            if (OriginalDuration > TimeSpan.Zero)
            {
                TimeRemaining = date - DateTime.Now;
            }
            else
            {
                OriginalDuration = date - DateTime.Now;
                TimeRemaining = OriginalDuration.Multiply(1);
            }
            IsExpired = false;
            OnExpired = onExpired; // store it
            timer.Start();
        }

        else this.Reset();
    }
    public void UpdateExpiry(DateTime? expiryDate)
    {
        if (expiryDate is not null)
        {
            var date = expiryDate.GetValueOrDefault();
            // Replaces the baseline and remaining time without touching the timer, IsExpired or
            // the callback.
            OriginalDuration = date - DateTime.Now;
            TimeRemaining = OriginalDuration.Multiply(1);
        }
    }
    /// <summary>
    /// Zeroing OriginalDuration makes the next SetExpiry measure a fresh baseline.
    /// </summary>
    public void Reset()
    {
        timer.Stop();
        TimeRemaining = TimeSpan.Zero;
        OriginalDuration = TimeSpan.Zero;
        IsExpired = true;
        OnExpired = null;
        DoubleRemaining = 0f;
        PercentRemaining = 0f;
        StringRemaining = string.Empty;
        ColorIndicator = colorDanger;
    }

}
