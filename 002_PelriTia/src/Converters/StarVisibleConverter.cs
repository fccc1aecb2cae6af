using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// Visibility for half-star overlay: show only when rating ends with .5 and this is the *next* star.
/// Used by StarRatingBar to conditionally show the half-star overlay.
/// </summary>
public sealed class StarVisibleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Returns false for a non-double or NaN rating, hiding the overlay.
        if (value is not double ratingRaw || double.IsNaN(ratingRaw)) return false;

        if (parameter is not string s || !int.TryParse(s, out var index)) return false;

        // Integer stars ONLY: floor the rating
        var filled = (int)Math.Floor(Math.Clamp(ratingRaw, 0, 5));

        // Only fractions from 0.5 up to just under 0.6 count as a half star: 3.5 shows one, 3.7
        // shows none.
        var hasHalf = (ratingRaw - filled) is >= 0.5 and < 0.6;
        if (!hasHalf) return false;

        // The half overlay sits on the first uncoloured star, e.g. rating 2.5 puts it on star 3.
        var nextStarIndex = filled + 1;
        return index == nextStarIndex;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
