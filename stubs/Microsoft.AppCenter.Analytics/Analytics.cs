// Stand-in for Microsoft.AppCenter.Analytics: a tracked event becomes a log line; nothing is sent anywhere.
using System.Diagnostics;

namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    public static void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        Trace.WriteLine($"Analytics.TrackEvent: {name}{props}");
    }
}
