using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// Converts a rating value (e.g., 4.3) to the number of filled stars (4) for a specific star index.
/// Used by StarRatingBar to render integer-only colored stars.
/// </summary>
public sealed class StarsToFilledConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A non-double or NaN rating yields 0, so bindings from int or string sources show every
        // star uncoloured.
        if (value is not double ratingRaw || double.IsNaN(ratingRaw)) return 0;

        // The star index comes from the ConverterParameter as a string; a missing or non-numeric
        // value also yields 0.
        if (parameter is not string s || !int.TryParse(s, out var index)) return 0;

        // Integer stars ONLY: floor the rating
        var filled = (int)Math.Floor(Math.Clamp(ratingRaw, 0, 5));

        // index is 1..5, return 1 when this star should be colored
        return filled >= index ? 1 : 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
