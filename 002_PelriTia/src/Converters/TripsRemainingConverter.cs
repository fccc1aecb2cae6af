using System.Globalization;
using Humanizer;

namespace PelriTia.Converters;

/// <summary>
/// A count of remaining trips as text: 1 gives "1 trip remaining", 3 gives "3 trips remaining".
/// </summary>
public class TripsRemainingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is int count ? $"{"trip".ToQuantity(count)} remaining" : null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
