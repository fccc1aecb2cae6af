using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True gives false; false and null give true.
/// </summary>
public class BoolInverseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is true);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
}
