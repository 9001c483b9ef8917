// Stand-in for Xamarin.Firebase.Config (Firebase.RemoteConfig): the app's defaults, read from its defaults resource,
// answer; no console publishes values here, so a fetch brings none.
using System.Xml.Linq;
using _Microsoft.Android.Resource.Designer;

namespace Firebase.RemoteConfig;

public class FirebaseRemoteConfig
{
    private readonly Dictionary<string, string> _defaults = new();

    public static FirebaseRemoteConfig Instance { get; } = new();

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
        lock (_defaults)
        {
            foreach (var entry in entries)
            {
                _defaults[(string)entry.Element("key")] = (string)entry.Element("value");
            }
        }
        return Task.CompletedTask;
    }

    public Task FetchAsync(long cacheExpirationSeconds) => Task.CompletedTask;

    /// <summary>Nothing was fetched, so nothing is activated.</summary>
    public Task<bool> FetchAndActivate() => Task.FromResult(false);

    public string GetString(string key)
    {
        lock (_defaults) return _defaults.TryGetValue(key, out var value) ? value : string.Empty;
    }
}
