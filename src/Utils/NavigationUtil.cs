using Prism.Navigation;

namespace velvivan.Utils;

public static class NavigationUtil
{
    /// <summary>
    /// The value stored under key, or the type's default when the parameters lack that key.
    /// </summary>
    public static T GetValueNavigation<T>(string key, INavigationParameters parameters)
    {
        return parameters.ContainsKey(key) ? parameters.GetValue<T>(key) : default;
    }

    public static Task OpenBrowser(string url)
    {
        return Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
    }
}
