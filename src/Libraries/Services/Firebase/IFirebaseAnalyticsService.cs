/*
 * Logs an event by id with no parameters, with a single named string parameter, or with a
 * dictionary of string parameters, and separately sets the user id.
 */
using System.Collections.Generic;

namespace velvivan.Libraries.Services.Firebase
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        
        void LogEvent(string eventId, string paramName, string value);
        
        void LogEvent(string eventId, IDictionary<string, string> parameters);
        
        void SetUserId(string userId);
    }
}
