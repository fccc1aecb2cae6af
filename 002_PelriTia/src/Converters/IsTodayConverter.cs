using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True for a date on today's date.
/// </summary>
public class IsTodayConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is DateTime date && date.Date == DateTime.Today;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
