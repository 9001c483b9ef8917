using Android.Content;

namespace velvivan.Providers;

/// <summary>
/// Samsung launchers take the badge from the BADGE_COUNT_UPDATE broadcast, addressed to the app's
/// launcher activity (Android-only).
/// </summary>
public class SamsungBadgeProvider : IBadgeProvider
{
    public void SetCount(int count)
    {
        var context = Android.App.Application.Context;
        var intent = new Intent("android.intent.action.BADGE_COUNT_UPDATE");
        intent.PutExtra("badge_count", count);
        intent.PutExtra("badge_count_package_name", context.PackageName);
        intent.PutExtra("badge_count_class_name", context.PackageManager?.GetLaunchIntentForPackage(context.PackageName!)?.Component?.ClassName);
        context.SendBroadcast(intent);
    }
}
