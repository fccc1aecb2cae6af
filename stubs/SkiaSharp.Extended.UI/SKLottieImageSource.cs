// Stand-in for the Lottie sources of SkiaSharp.Extended.UI.Maui (SKLottieImageSource, SKFileLottieImageSource and its string converter).
using System.ComponentModel;
using System.Globalization;

namespace SkiaSharp.Extended.UI.Controls;

[TypeConverter(typeof(SKLottieImageSourceConverter))]
public abstract class SKLottieImageSource : Element
{
}

/// <summary>A Lottie file shipped with the app, named by its file name.</summary>
public class SKFileLottieImageSource : SKLottieImageSource
{
    public static readonly BindableProperty FileProperty =
        BindableProperty.Create(nameof(File), typeof(string), typeof(SKFileLottieImageSource));

    public string File
    {
        get => (string)GetValue(FileProperty);
        set => SetValue(FileProperty, value);
    }
}

/// <summary>Lets XAML write a source as its file name: Source="stripe.json".</summary>
public class SKLottieImageSourceConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
        sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
        value is string file ? new SKFileLottieImageSource { File = file } : base.ConvertFrom(context, culture, value);
}
