using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True for a value that is not set: null, or empty text; the opposite of NullToBoolConverter.
/// </summary>
public class NullToBoolConverterRevert : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string s ? string.IsNullOrEmpty(s) : value == null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
