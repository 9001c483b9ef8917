using System.Resources;
using velvivan.Libraries.i18n;

namespace velvivan.Resources.Languages;

/// <summary>
/// The strings of AppResources.resx (English) and AppResources.es.resx (Spanish). Written by hand
/// in place of the designer's generated class; the named strings follow the user's language like
/// Translate.Text.
/// </summary>
public class AppResources
{
    public static ResourceManager ResourceManager { get; } =
        new ResourceManager("velvivan.Resources.Languages.AppResources", typeof(AppResources).Assembly);

    public static string ErrorServerGenericPopupTitle => Translate.Text(nameof(ErrorServerGenericPopupTitle));

    public static string ErrorServerGenericPopupMessage => Translate.Text(nameof(ErrorServerGenericPopupMessage));
}
