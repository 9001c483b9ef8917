// Stand-in for Plugin.Firebase.CloudMessaging: the process-wide messaging instance.
namespace Plugin.Firebase.CloudMessaging;

public static class CrossFirebaseCloudMessaging
{
    public static IFirebaseCloudMessaging Current { get; } = new FirebaseCloudMessagingImplementation();
}
