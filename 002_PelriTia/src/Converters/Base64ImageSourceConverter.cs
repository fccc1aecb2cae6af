/*
 * A value converter, also usable directly as a XAML markup extension, that turns a Base64Model
 * into an ImageSource by decoding its Uri property from base64. Null gives null, and converting
 * back throws.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Handlers;
using SkiaSharp;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class Base64ImageSourceConverter : IMarkupExtension, IValueConverter
{
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new Base64ImageSourceConverter();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        PelriTia.Models.Base64Model base64 = (Models.Base64Model)value;
        if (base64 == null)
        {
            return null;
        }
        // The lambda decodes each time a stream is requested, so a malformed base64 string throws
        // then, not during Convert.
        return Microsoft.Maui.Controls.ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(base64.Uri)));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
