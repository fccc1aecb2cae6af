using System.Globalization;

namespace PelriTia.Converters;

/// <summary>
/// Wraps an HTML fragment in a page for a WebView; the parameter, when given, is the page's CSS
/// (the BaseHTMLStyle resource).
/// </summary>
public class HtmlWebViewSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new HtmlWebViewSource
    {
        Html = $"<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><style>{parameter}</style></head><body>{value}</body></html>"
    };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
