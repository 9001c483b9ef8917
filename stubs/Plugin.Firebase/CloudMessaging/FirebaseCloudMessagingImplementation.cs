// Stand-in for Plugin.Firebase.CloudMessaging: hands out one device token for the life of the process and raises
// NotificationReceived for each notification delivered to this device.
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging;

public class FirebaseCloudMessagingImplementation : IFirebaseCloudMessaging
{
    private readonly string _token = "fcm-" + Guid.NewGuid().ToString("N");

    public event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;

    public Task CheckIfValidAsync() => Task.CompletedTask;

    public Task<string> GetTokenAsync() => Task.FromResult(_token);

    public void OnNotificationReceived(FCMNotification notification)
    {
        NotificationReceived?.Invoke(this, new FCMNotificationReceivedEventArgs(notification));
    }
}
