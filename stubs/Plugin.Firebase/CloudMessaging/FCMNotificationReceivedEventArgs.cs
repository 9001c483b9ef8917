// Stand-in for Plugin.Firebase.CloudMessaging.EventArgs: the argument of NotificationReceived.
namespace Plugin.Firebase.CloudMessaging.EventArgs;

public class FCMNotificationReceivedEventArgs : System.EventArgs
{
    public FCMNotificationReceivedEventArgs(FCMNotification notification)
    {
        Notification = notification;
    }

    public FCMNotification Notification { get; }
}
