// Stand-in for Plugin.Firebase.CloudMessaging: the messaging members the app calls.
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging;

public interface IFirebaseCloudMessaging
{
    event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;

    Task CheckIfValidAsync();

    Task<string> GetTokenAsync();

    void OnNotificationReceived(FCMNotification notification);
}
