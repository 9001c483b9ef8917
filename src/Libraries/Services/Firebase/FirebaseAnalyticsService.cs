/*
 * Passes analytics events and the user id to the Firebase Analytics plugin's current instance,
 * turning string parameters into the object-valued dictionary that the plugin takes.
 */
using Plugin.Firebase.Analytics;

namespace velvivan.Libraries.Services.Firebase
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            CrossFirebaseAnalytics.Current.LogEvent(eventId);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            CrossFirebaseAnalytics.Current.LogEvent(eventId, new Dictionary<string, object> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            // Each string value is boxed as object; a null dictionary makes ToDictionary throw
            // before anything is logged.
            CrossFirebaseAnalytics.Current.LogEvent(eventId, parameters.ToDictionary(p => p.Key, p => (object)p.Value));
        }

        public void SetUserId(string userId)
        {
            CrossFirebaseAnalytics.Current.SetUserId(userId);
        }
    }
}
