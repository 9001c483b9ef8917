// Stand-in for Plugin.Firebase.Analytics: events and the user id become log lines; nothing is sent anywhere.
using System.Diagnostics;

namespace Plugin.Firebase.Analytics;

public static class CrossFirebaseAnalytics
{
    public static IFirebaseAnalytics Current { get; } = new FirebaseAnalyticsImplementation();
}

public interface IFirebaseAnalytics
{
    void LogEvent(string eventName, IDictionary<string, object> parameters = null);

    void SetUserId(string id);
}

public class FirebaseAnalyticsImplementation : IFirebaseAnalytics
{
    /// <summary>
    /// Only traced here. The plugin sends events to Firebase.
    /// </summary>
    public void LogEvent(string eventName, IDictionary<string, object> parameters = null)
    {
        var props = parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"));
        Trace.WriteLine($"FirebaseAnalytics.LogEvent: {eventName}{props}");
    }

    public void SetUserId(string id)
    {
        Trace.WriteLine($"FirebaseAnalytics.SetUserId: {id}");
    }
}
