// Stand-in for Xamarin.Firebase.Config (Firebase.RemoteConfig): the app's defaults, read from its defaults resource,
// answer until a fetch brings values published for the app (SetRemoteValue plays the console's part).
using System.Xml.Linq;
using _Microsoft.Android.Resource.Designer;

namespace Firebase.RemoteConfig;

public class FirebaseRemoteConfig
{
    private static readonly Dictionary<string, string> Published = new();

    private readonly Dictionary<string, string> _defaults = new();
    private readonly Dictionary<string, string> _fetched = new();
    private readonly Dictionary<string, string> _active = new();

    public static FirebaseRemoteConfig Instance { get; } = new();

    /// <summary>
    /// Publishes a value as the console would: the next fetch brings it, activation makes it current.
    /// </summary>
    public static void SetRemoteValue(string key, string value)
    {
        lock (Published) Published[key] = value;
    }

    /// <summary>
    /// Reads the defaults from the XML resource with this id (a defaultsMap of entry/key/value).
    /// </summary>
    public Task SetDefaultsAsync(int resourceId)
    {
        var name = typeof(ResourceConstant.Xml).GetFields()
            .First(f => f.IsLiteral && (int)f.GetRawConstantValue() == resourceId).Name;
        var resourceName = $"xml/{name}.xml";
        var assembly = AppDomain.CurrentDomain.GetAssemblies()
            .First(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(resourceName));
        using var stream = assembly.GetManifestResourceStream(resourceName);
        var entries = XDocument.Load(stream).Root.Elements("entry");
        lock (Published)
        {
            foreach (var entry in entries)
            {
                _defaults[(string)entry.Element("key")] = (string)entry.Element("value");
            }
        }
        return Task.CompletedTask;
    }

    public Task FetchAsync(long cacheExpirationSeconds)
    {
        lock (Published)
        {
            _fetched.Clear();
            foreach (var pair in Published) _fetched[pair.Key] = pair.Value;
        }
        return Task.CompletedTask;
    }

    public Task<bool> FetchAndActivate()
    {
        FetchAsync(0);
        lock (Published)
        {
            foreach (var pair in _fetched) _active[pair.Key] = pair.Value;
            return Task.FromResult(_fetched.Count > 0);
        }
    }

    public string GetString(string key)
    {
        lock (Published)
        {
            if (_active.TryGetValue(key, out var value)) return value;
            return _defaults.TryGetValue(key, out value) ? value : string.Empty;
        }
    }
}
