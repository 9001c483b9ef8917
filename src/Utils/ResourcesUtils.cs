namespace velvivan.Utils;

/// <summary>
/// Reads colours and styles from the application's resources (merged dictionaries included).
/// A key that is not defined gives null.
/// </summary>
public static class ResourcesUtils
{
    public static Color GetColorByKey(string key)
    {
        return Get(key) as Color;
    }

    public static Style GetStyleByKey(string key)
    {
        return Get(key) as Style;
    }

    private static object Get(string key)
    {
        return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
    }
}
