/*
 * A converter, also usable as a markup extension, that returns the value's ToString result. A null
 * value, or a null result from ToString, gives an empty string, and converting back throws.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using SkiaSharp;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class ToStringConverter : IMarkupExtension, IValueConverter
{
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new ToStringConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return value?.ToString() ?? string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
