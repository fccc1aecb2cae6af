/*
 * Turns an icon spec such as "fas arrow-left" into a FontImageSource. The first word picks the
 * font family. The second is turned into a FontAwesomeIcons field name, which is read by
 * reflection to get the glyph. The parameter sets the colour. Unknown names fall back to the
 * exclamation-triangle glyph, and the size is fixed at 24.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using FontAwesome;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Converters;
using Color = Microsoft.Maui.Graphics.Color;
using FontImageSource = Microsoft.Maui.Controls.FontImageSource;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace PelriTia.Converters;

[AcceptEmptyServiceProvider]
public class FontAwesomeConverter : IMarkupExtension, IValueConverter
{
    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return new FontAwesomeConverter();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return string.Empty;

        // The parameter may be a Color or a colour string, and a non-null value of any other type
        // fails the string cast.
        Color color = parameter is Microsoft.Maui.Graphics.Color clr ? clr : (Microsoft.Maui.Graphics.Color?)new ColorTypeConverter().ConvertFromInvariantString((string)parameter) ?? Microsoft.Maui.Graphics.Color.Parse("Black");

        // Parts are separated by spaces or commas, and a spec with fewer than two parts throws on
        // the index.
        var parts = ((string)value).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var brand = parts[0];
        // Capitalises the first letter and every letter after a hyphen, then drops the hyphens:
        // "arrow-left" becomes "ArrowLeft".
        var name = Regex.Replace(parts[1], @"((\b|-)[a-zA-Z])",
                    m => m.ToString().ToUpper()).Replace("-", "");
        var unicode = FontAwesomeIcons.ExclamationTriangle;

        if (typeof(FontAwesomeIcons).GetField(name) != null)
            unicode = (string)(typeof(FontAwesomeIcons).GetField(name)?.GetValue(null) ?? "");

        string fontName;
        // Any prefix other than fas or fab, far included, uses the regular family.
        switch (brand)
        {
            case "fas":
                fontName = "FontAwesomeSolid";
                break;
            case "fab":
                fontName = "FontAwesomeBrands";
                break;
            default:
                fontName = "FontAwesomeRegular";
                break;
        }

        return new FontImageSource
        {
            Glyph = unicode,
            FontFamily = fontName,
            Color = color,
            Size = 24,
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
