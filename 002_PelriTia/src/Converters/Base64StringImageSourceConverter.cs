/*
 * Converts a base64 string into an ImageSource. Decoding happens inside the stream factory, so it
 * runs only when a stream is requested. Null gives null, a non-string value fails the cast, and
 * converting back throws.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Handlers;
using SkiaSharp;

namespace PelriTia.Converters;

public class Base64StringImageSourceConverter : IMarkupExtension, IValueConverter
{
    /// <summary>
    /// Returns a fresh instance, so each XAML use gets its own converter.
    /// </summary>
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new Base64StringImageSourceConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string base64 = (string)value;
        if (base64 == null)
        {
            return null;
        }
        return Microsoft.Maui.Controls.ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(base64)));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
