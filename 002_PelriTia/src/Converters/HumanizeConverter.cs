/*
 * Formats values with Humanizer. A TimeSpan shows as its single largest unit, capped at weeks. A
 * DateTime shows relative to now, and anything else is humanized from its string form. Null, or
 * any exception, yields an empty string.
 */
using Humanizer;
using Microsoft.Maui.Controls.Xaml;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class HumanizeConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return "";

        try
        {
            if (value is TimeSpan timeSpan)
                return timeSpan.Humanize(1, maxUnit: TimeUnit.Week);
            else if (value is DateTime date)
            {
                // SpecifyKind only relabels the kind without shifting the clock time, so a UTC
                // value is read as local time.
                var localDate = DateTime.SpecifyKind(date, DateTimeKind.Local);

                return localDate.Humanize(utcDate: null, dateToCompareAgainst: DateTime.Now);
            }
            else
                return value.ToString().Humanize();
        }
        catch (Exception)
        {
            return "";
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
}
