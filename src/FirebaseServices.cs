using Android.Runtime;
using Firebase;
using Microsoft.Maui.LifecycleEvents;

namespace velvivan
{
    public static class FirebaseServices
    {
        public static MauiAppBuilder RegisterFirebaseServices(MauiAppBuilder builder)
        {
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

            // Registered as a factory, so the messaging instance is only fetched when first
            // resolved.
            builder.Services.AddSingleton(_ => Plugin.Firebase.CloudMessaging.CrossFirebaseCloudMessaging.Current);
            return builder;
        }
    }
}
