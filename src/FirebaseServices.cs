#if ANDROID
using Android.Runtime;
using Firebase;
#endif
using Microsoft.Maui.LifecycleEvents;

namespace velvivan
{
    public static class FirebaseServices
    {
        public static MauiAppBuilder RegisterFirebaseServices(MauiAppBuilder builder)
        {
#if ANDROID
            builder.ConfigureLifecycleEvents(events =>
            {
                // Firebase is initialized from the activity's OnCreate hook because both plugins
                // take the activity, so it runs again each time an activity is created.
                events.AddAndroid(android => android.OnCreate((activity, _) =>
                {
                    Plugin.Firebase.Core.Platforms.Android.CrossFirebase.Initialize(activity);
                    Plugin.Firebase.Analytics.FirebaseAnalyticsImplementation.Initialize(
                        activity
                    );
                })
                );
            });
#endif

            // Registered as a factory, so the messaging instance is only fetched when first
            // resolved.
            builder.Services.AddSingleton(_ => Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current);
            return builder;
        }
    }
}
