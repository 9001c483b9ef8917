// Stand-in for Microsoft.AppCenter.Crashes: a tracked error becomes a log line; nothing is sent anywhere.
using System.Diagnostics;

namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
    {
        var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        Trace.WriteLine($"Crashes.TrackError: {exception.GetType().Name}: {exception.Message}{props}");
    }
}
