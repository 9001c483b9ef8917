using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Libraries.i18n;

/// <summary>
/// XAML form of Translate.Text: {i18N:Translate Key} or {i18N:Translate Text=Key}. It needs no
/// service provider, so C# can call it with null.
/// </summary>
[ContentProperty(nameof(Text))]
public class TranslateExtension : IMarkupExtension<string>
{
    public string Text { get; set; }

    public string ProvideValue(IServiceProvider serviceProvider) => Translate.Text(Text);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
