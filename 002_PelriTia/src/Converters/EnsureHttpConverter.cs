using System.Globalization;
using PelriTia.Helpers;

namespace PelriTia.Converters;

/// <summary>
/// Gives a server image path its scheme, as ImageHelper.WebImage does.
/// </summary>
public class EnsureHttpConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ImageHelper.WebImage(value as string);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
