// Stand-in for Prism.Maui: Prism.Navigation parameters, NavigationMode and GetNavigationMode().
using System.Collections;
using System.Globalization;

namespace Prism.Navigation;

public enum NavigationMode
{
    New,
    Back,
    Refresh
}

public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    object this[string key] { get; }

    void Add(string key, object value);

    bool ContainsKey(string key);

    T GetValue<T>(string key);
}

public class NavigationParameters : INavigationParameters
{
    private readonly Dictionary<string, object> _values = new();

    public NavigationParameters()
    {
    }

    internal NavigationParameters(INavigationParameters parameters, NavigationMode mode)
    {
        if (parameters != null)
            foreach (var pair in parameters) _values[pair.Key] = pair.Value;
        Mode = mode;
    }

    internal NavigationMode Mode { get; }

    /// <summary>A missing key gives null.</summary>
    public object this[string key] => _values.GetValueOrDefault(key);

    public void Add(string key, object value) => _values[key] = value;

    public bool ContainsKey(string key) => _values.ContainsKey(key);

    /// <summary>A missing key or null gives default; other values are converted to T (enums from their name or number).</summary>
    public T GetValue<T>(string key)
    {
        var value = this[key];
        if (value is T typed) return typed;
        if (value == null) return default;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)(type.IsEnum
            ? Enum.Parse(type, value.ToString())
            : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public static class NavigationParametersExtensions
{
    /// <summary>The mode the navigation service gave the parameters it hands to a view model.</summary>
    public static NavigationMode GetNavigationMode(this INavigationParameters parameters) => ((NavigationParameters)parameters).Mode;
}
