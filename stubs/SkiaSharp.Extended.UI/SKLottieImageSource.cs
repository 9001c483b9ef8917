// Stand-in for SkiaSharp.Extended.UI's Lottie sources: SKLottieImageSource, made from a file name in XAML, and SKFileLottieImageSource.
using System.ComponentModel;
using System.Globalization;

namespace SkiaSharp.Extended.UI.Controls;

/// <summary>
/// The library's sources load the Lottie animation, but these only hold a file name, so nothing is
/// ever loaded.
/// </summary>
[TypeConverter(typeof(SKLottieImageSourceConverter))]
public abstract class SKLottieImageSource : BindableObject
{
}

public class SKFileLottieImageSource : SKLottieImageSource
{
    public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(SKFileLottieImageSource));

    public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
}

public class SKLottieImageSourceConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => new SKFileLottieImageSource { File = (string)value };
}
