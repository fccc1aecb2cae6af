using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True for any value but null.
/// </summary>
public class IsNotNullObjectConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
