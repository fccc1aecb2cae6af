/*
 * A phone number input that keeps the full international number in Value and the part without the
 * country code in PrivateValue, next to a country picker. The constructor reads a preferred
 * country from remote config, puts it and GB at the head of the country list and selects it.
 * Setting Value picks the country whose phone code starts the text and strips that code into
 * PrivateValue. Changing PrivateValue or SelectedCountry rebuilds Value through FormatPhoneNumber.
 * UpdateFormattedValue writes Value only when the text differs, so these handlers settle instead
 * of calling each other endlessly.
 */
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Services;
using PelriTia.Utils;

namespace PelriTia.Views._Controls;

public partial class TelephoneControl : ContentView
{
    private IFirebaseConfigService configService;
    /// <summary>
    /// Two-way full number, country code included; its change handler splits it into
    /// SelectedCountry and PrivateValue.
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value), typeof(string), typeof(TelephoneControl), defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnValueChanged);

    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof(Placeholder), typeof(string), typeof(TelephoneControl), defaultValue: "Mobile number (e.g. 123456789)", defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// National part of the number, without the country code; edits here are reformatted into
    /// Value.
    /// </summary>
    public static readonly BindableProperty PrivateValueProperty = BindableProperty.Create(
        nameof(PrivateValue), typeof(string), typeof(TelephoneControl), defaultValue: string.Empty,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnPrivateValueChanged);

    /// <summary>
    /// One-time binding: the handler runs when the initial value arrives, and true narrows
    /// Countries to entries marked Supported.
    /// </summary>
    public static readonly BindableProperty IsSMSProperty = BindableProperty.Create(
        nameof(IsSMS), typeof(bool), typeof(TelephoneControl), defaultValue: false,
        defaultBindingMode: BindingMode.OneTime,
        propertyChanged: OnIsSMSChanged);

    public static readonly BindableProperty CountriesProperty = BindableProperty.Create(
        nameof(Countries), typeof(List<PelriTia.Utils.Country>), typeof(TelephoneControl), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty SelectedCountryProperty = BindableProperty.Create(
        nameof(SelectedCountry), typeof(PelriTia.Utils.Country), typeof(TelephoneControl), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedCountryChanged);

    // Properties

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public string PrivateValue
    {
        get => (string)GetValue(PrivateValueProperty);
        set => SetValue(PrivateValueProperty, value);
    }

    public bool IsSMS
    {
        get => (bool)GetValue(IsSMSProperty);
        set => SetValue(IsSMSProperty, value);
    }

    public List<PelriTia.Utils.Country> Countries
    {
        get => (List<PelriTia.Utils.Country>)GetValue(CountriesProperty);
        set => SetValue(CountriesProperty, value);
    }

    public PelriTia.Utils.Country SelectedCountry
    {
        get => (PelriTia.Utils.Country)GetValue(SelectedCountryProperty);
        set => SetValue(SelectedCountryProperty, value);
    }
    /// <summary>
    /// Uppercased alpha-2 code from config, or "GB" when the config value is null or empty.
    /// </summary>
    private readonly string PreferredCountry;

    // Constructor
    public TelephoneControl()
    {
        configService = PelriTiaApp.serviceProvider.GetService<IFirebaseConfigService>();
        var ConfigCountry = configService.GetString("preferredCountry");
        PreferredCountry = !string.IsNullOrEmpty(ConfigCountry) ? ConfigCountry.ToUpper() : "GB";

        List<Country> countries = PelriTia.Utils.Countries.CountryList();
        // The filter keeps the full list's order, so the chosen entries appear at the top and
        // again at their usual place further down.
        var priorityCountries = countries.Where(c => new[] { "GB", PreferredCountry }.Contains(c.Alpha2Code));
        this.Countries = priorityCountries.Concat(countries).ToList();
        // PrivateValue is still empty here, so the triggered reformat leaves Value empty.
        this.SelectedCountry = countries.FirstOrDefault(c => c.Alpha2Code == PreferredCountry);

        InitializeComponent();
    }

    private static async void OnValueChanged(BindableObject bindable, object oldValue, object? newValue)
    {
        var control = (TelephoneControl)bindable;
        string newVal = (string)(newValue ?? string.Empty);


        // Matches follow Countries order, so the priority entries at the top win when several
        // phone codes prefix the text.
        var matchingCountries = control.Countries.Where(c => newVal.StartsWith(c.PhoneCode));

        if (matchingCountries.Any())
        {
            control.SelectedCountry = matchingCountries.First();
        }
        else
        {
            // With no matching code, it falls back to the preferred country, which may be null if
            // that code is not in the list.
            control.SelectedCountry = control.Countries.FirstOrDefault(c => c.Alpha2Code == control.PreferredCountry);
        }

        // Replace drops every occurrence of the code, not only the leading one; with a code of
        // +44, "+447700900123" leaves "7700900123".
        control.PrivateValue = newVal.Replace(control.SelectedCountry?.PhoneCode ?? "", "");

    }

    private static void OnPrivateValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TelephoneControl)bindable;
        string newVal = (string)newValue;

        UpdateFormattedValue(control, newVal, control.SelectedCountry);
    }
    private static void OnIsSMSChanged(BindableObject bindable, object oldValue, object? newValue)
    {
        var control = (TelephoneControl)bindable;
        if ((bool)(newValue ?? false))
        {
            control.Countries = control.Countries.Where(x => x.Supported).ToList();
        }
    }
    private static void OnSelectedCountryChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TelephoneControl)bindable;
        var selectedCountry = (Country)newValue;

        UpdateFormattedValue(control, control.PrivateValue, selectedCountry);
    }

    private static void UpdateFormattedValue(TelephoneControl control, string value, Country country)
    {
        string newFormattedValue = control.FormatPhoneNumber(value, country);
        // Equal text is not written back, which ends the loop between Value and PrivateValue after
        // one round.
        if (newFormattedValue != control.Value)
        {
            control.Value = newFormattedValue;
        }
    }

    /// <summary>
    /// Builds the full number as code plus digits; null or empty input, or no country, comes back
    /// unchanged.
    /// </summary>
    private string FormatPhoneNumber(string phoneNumber, Country selectedCountry)
    {
        if (string.IsNullOrEmpty(phoneNumber) || selectedCountry == null)
            return phoneNumber;

        phoneNumber = phoneNumber.TrimStart('+');
        // With a code of +44, "07700900123" loses its leading zero and becomes "+447700900123";
        // "000" leaves nothing and returns empty.
        phoneNumber = phoneNumber.TrimStart('0');

        if (string.IsNullOrEmpty(phoneNumber))
            return string.Empty;

        return selectedCountry.PhoneCode + phoneNumber;
    }

    /// <summary>
    /// Opens the country picker declared in the XAML from the button beside the field.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        CountryPicker.Focus();
    }

}
