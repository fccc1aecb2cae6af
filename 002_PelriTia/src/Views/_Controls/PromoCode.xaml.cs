/*
 * A promo-code control that exposes a bindable Code, copies it into the editable PrivateCode, and
 * sets CodeApplied whenever Code is non-empty. The Apply and Remove commands call the booking
 * service taken from the app's service provider. On success they write Code, so OnCodeChanged
 * refreshes the other two properties. On failure they put a message in CodeInvalid.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Helpers;
using PelriTia.Services;

namespace PelriTia.Views._Controls;

public partial class PromoCode : ContentView
{
    IBookingService? bookingService;

    bool IsBusy;

    /// <summary>
    /// Setting Code runs OnCodeChanged, which is how both commands publish their result to the host
    /// and the view.
    /// </summary>
    public static readonly BindableProperty CodeProperty =
        BindableProperty.Create(nameof(Code), typeof(string), typeof(PromoCode), string.Empty, BindingMode.TwoWay, propertyChanged: OnCodeChanged);

    public string Code
    {
        get => (string)GetValue(CodeProperty);
        set => SetValue(CodeProperty, value);
    }

    private static readonly BindableProperty PrivateCodeProperty =
        BindableProperty.Create(nameof(PrivateCode), typeof(string), typeof(PromoCode), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// Holds what the user types; it becomes Code only after the service accepts it.
    /// </summary>
    public string PrivateCode
    {
        get => (string)GetValue(PrivateCodeProperty);
        set => SetValue(PrivateCodeProperty, value);
    }


    private static readonly BindableProperty CodeAppliedProperty =
        BindableProperty.Create(nameof(CodeApplied), typeof(bool), typeof(PromoCode), false, BindingMode.TwoWay);

    public bool CodeApplied
    {
        get => (bool)GetValue(CodeAppliedProperty);
        set => SetValue(CodeAppliedProperty, value);
    }

    private static readonly BindableProperty CodeInvalidProperty =
        BindableProperty.Create(nameof(CodeInvalid), typeof(string), typeof(PromoCode), string.Empty, BindingMode.TwoWay);

    public string CodeInvalid
    {
        get => (string)GetValue(CodeInvalidProperty);
        set => SetValue(CodeInvalidProperty, value);
    }

    public IAsyncRelayCommand ApplyCommand { get; }
    public IAsyncRelayCommand RemoveCommand { get; }

    public PromoCode()
    {
        bookingService = PelriTiaApp.serviceProvider.GetService<IBookingService>();

        ApplyCommand = new AsyncRelayCommand(ApplyCommandAsync);
        RemoveCommand = new AsyncRelayCommand(RemoveCommandAsync);

        InitializeComponent();
    }

    /// <summary>
    /// For example, setting Code to "SAVE10" makes PrivateCode "SAVE10" and CodeApplied true, while
    /// setting an empty Code makes CodeApplied false.
    /// </summary>
    private static void OnCodeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (PromoCode)bindable;
        string code = (string)newValue;
        control.PrivateCode = code;

        control.CodeApplied = !string.IsNullOrEmpty(code);
    }

    async Task ApplyCommandAsync()
    {
        try
        {
            if (IsBusy) return;
            IsBusy = true;
            // Clears the previous error before the call, so only the latest failure is shown.
            CodeInvalid = null!;

            await bookingService?.BookingSessionApplyPromoCodeAsync(PrivateCode.Trim())!;

            // Runs only if the await did not throw; the trimmed value is both sent and stored, so
            // " ab " becomes "ab".
            Code = PrivateCode.Trim();
        }
        catch (Exception ex)
        {
            // On failure, Code keeps its old value, and the error shows either the message pulled
            // from the exception text or this fallback.
            CodeInvalid = StringHelper.ExtractJsonApiWebExceptionMessage(ex.Message, $"Sorry, that's an invalid code");
        }
        finally
        {
            IsBusy = false;
        }
    }

    async Task RemoveCommandAsync()
    {
        try
        {
            if (IsBusy) return;
            IsBusy = true;
            CodeInvalid = null!;

            await bookingService?.BookingSessionRemovePromoCodeAsync()!;

            // An empty Code clears PrivateCode and sets CodeApplied to false through
            // OnCodeChanged.
            Code = string.Empty;
        }
        catch (Exception ex)
        {
            CodeInvalid = StringHelper.ExtractJsonApiWebExceptionMessage(ex.Message, $"Sorry, we couldn't remove the code");
        }
        finally
        {
            IsBusy = false;
        }
    }
}
