using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True for a value that is set: not null, and for text not empty.
/// </summary>
public class NullToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string s ? !string.IsNullOrEmpty(s) : value != null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
