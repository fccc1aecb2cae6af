/*
 * Formats double or decimal amounts as pound strings with two decimals, and parses them back to
 * decimal by stripping the pound sign. Null becomes an empty string, and other values pass through
 * unchanged.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.Maui.Controls.Xaml;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class PriceToGBPConverter : IMarkupExtension, IValueConverter
{
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new PriceToGBPConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is double doubleVal)
        {
            // For example, 3.5 becomes £3.50, with the decimal separator taken from the current
            // culture rather than the culture argument.
            return $"£{doubleVal:0.00}";
        }
        else if (value is decimal decimalVal)
        {
            return $"£{decimalVal:0.00}";
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return 0;
        }
        decimal returnVal;
        // A failed parse is ignored and leaves 0, so "abc" converts back to 0; for null the method
        // returns the int 0 rather than a decimal.
        decimal.TryParse(value.ToString().Replace("£", ""), out returnVal);
        return returnVal;
    }
}
