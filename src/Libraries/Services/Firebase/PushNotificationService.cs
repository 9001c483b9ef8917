/*
 * Gets this device's Firebase Cloud Messaging token after checking that messaging is usable; any
 * failure is tracked and logged and yields null instead of an exception.
 */
using velvivan.Libraries.Session;
using Microsoft.AppCenter.Crashes;
using Plugin.Firebase.CloudMessaging;

namespace velvivan.Libraries.Services.Firebase;

public class PushNotificationService : IPushNotificationService
{
    public async Task<string?> GetFcmTokenAsync()
    {
        try
        {
            await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();
            return await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error getting FCM token: {ex.Message}");
            return null;
        }
    }
    /// <summary>
    /// Topic sends are unsupported here; every call throws NotSupportedException.
    /// </summary>
    public Task TriggerNotificationViaTopicAsync(string topic, string title, string body)
    {
        throw new NotSupportedException();
    }
}
