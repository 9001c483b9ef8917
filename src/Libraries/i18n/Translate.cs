using velvivan.Libraries.Session;
using velvivan.Resources.Languages;

namespace velvivan.Libraries.i18n;

/// <summary>
/// Looks up the app's strings in the language of the signed-in user ("es" or "en", set by the
/// change-language job), or of the device while no user is loaded.
/// </summary>
public static class Translate
{
    public static string Text(string key) =>
        AppResources.ResourceManager.GetString(key, LocalEnv.Instance.CurrentSession.User?.LanguageCulture);
}
