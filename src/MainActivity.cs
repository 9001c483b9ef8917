/*
 * Serves as the app's launcher activity, held in portrait, and also receives https deep links for
 * the host in its intent filter. On creation it starts the media manager with this activity, sets
 * up the notification channel, passes the launch intent to Firebase Cloud Messaging and then
 * awaits dynamic link handling. Any exception in these steps stops the ones after it and is sent
 * to AppCenter and the local log. Intents that arrive later go only to Cloud Messaging.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using CommunityToolkit.Maui;
using Java.Util;
using MediaManager;
using Microsoft.Maui.ApplicationModel;
using Plugin.Firebase.CloudMessaging;
using velvivan.Infrastructure;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Services;
using velvivan.Utils;
using Application = Android.App.Application;

namespace velvivan
{
    /// <summary>
    /// The listed configuration changes are handled in place rather than by recreating the
    /// activity, so OnCreate does not run again for them.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", ConfigurationChanges = ConfigChanges.Density | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize | ConfigChanges.UiMode, ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true)]
    [IntentFilter(new[] { Intent.ActionView },
    AutoVerify = true, Categories = new[]{
        Intent.CategoryDefault,
        Intent.CategoryBrowsable
    },
    DataHost = "app.deeplink.example", DataScheme = "https", DataPathPrefix = "/"
    )
    ]
    public class MainActivity : MauiAppCompatActivity
    {
        // Declared async void, so Android does not wait for the dynamic link step to finish.
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                CrossMediaManager.Current.Init(this);
                CreateNotificationChannelIfNeeded();
                HandleIntent(Intent);

                await DynamicLinkService.HandleDynamicLink(Intent);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Error in MainActivity.OnCreate: " + e.Message);
            }
        }

        // Later intents, such as a notification tap while the activity exists, skip dynamic link
        // handling.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        static void HandleIntent(Intent intent)
        {
            FirebaseCloudMessagingImplementation.OnNewIntent(intent);
        }

        void CreateNotificationChannelIfNeeded()
        {
            // Channels exist only from Android 8.0 (API 26); older versions skip this step.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) CreateNotificationChannel();
        }

        void CreateNotificationChannel()
        {
            // Caught here so a channel failure still lets OnCreate go on to handle the intent.
            try
            {
                // For a package named "a.b", the id is "a.b.general".
                var id = PackageName + ".general";
                var notificationManager =
                    (NotificationManager)GetSystemService(NotificationService);
                var channel = new NotificationChannel(id, "General", NotificationImportance.Default);
                notificationManager.CreateNotificationChannel(channel);
                FirebaseCloudMessagingImplementation.ChannelId = id;
                FirebaseCloudMessagingImplementation.SmallIconRef = Resource.Drawable.belteno_notification_24px_x2;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Error creating notification channel: " + e.Message);
            }
        }
    }
}
