/*
 * Creates the Android application object from its native handle. It registers one shared Samsung
 * badge provider for two Samsung launcher package names, then leaves building the MAUI app to
 * MauiProgram.
 */
using Android.App;
using Android.Runtime;
using CommunityToolkit.Maui.ApplicationModel;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using Plugin.Firebase.CloudMessaging;
using velvivan.Providers;

namespace velvivan
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
            var badgeProvider = new SamsungBadgeProvider();

            BadgeFactory.SetBadgeProvider("com.sec.android.app.launcher", badgeProvider);
            BadgeFactory.SetBadgeProvider("com.sec.android.app.twlauncher", badgeProvider);
        }
        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
