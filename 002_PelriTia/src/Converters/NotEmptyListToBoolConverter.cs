using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// True for a list with at least one item; null gives false.
/// </summary>
public class NotEmptyListToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is System.Collections.IEnumerable list && list.GetEnumerator().MoveNext();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
