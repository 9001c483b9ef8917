#if ANDROID
using Android.Content;
#endif
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using velvivan.Libraries.Services.Firebase;

namespace velvivan.Services;

/// <summary>
/// Takes the deep link the app was opened with (https://app.deeplink.example/?invitation_code=…&amp;
/// main_page=…&amp;navigation_page=…) into LocalEnv.Instance.DynamicLinkParameters, where the home
/// page follows it, and announces it with LoadDynamicLink.
/// </summary>
public static class DynamicLinkService
{
#if ANDROID
    /// <summary>
    /// The link is the intent's data; a launch from the launcher carries none.
    /// </summary>
    public static Task HandleDynamicLink(Intent intent) => HandleDynamicLink(intent?.Data?.ToString());
#endif

    /// <summary>
    /// Does nothing without a link. The event aggregator comes from the app's services, so this
    /// runs after CreateMauiApp.
    /// </summary>
    public static Task HandleDynamicLink(string link)
    {
        if (string.IsNullOrEmpty(link))
        {
            return Task.CompletedTask;
        }

        LocalEnv.Instance.DynamicLinkParameters = Parse(new Uri(link));
        IPlatformApplication.Current.Services.GetRequiredService<IEventAggregator>().GetEvent<LoadDynamicLink>().Publish();
        return Task.CompletedTask;
    }

    /// <summary>
    /// main_page names the tab to select, navigation_page the page to open; a missing parameter
    /// stays null.
    /// </summary>
    private static Libraries.Services.DynamicLink.DynamicLinkParameters Parse(Uri link)
    {
        var query = HttpUtility.ParseQueryString(link.Query);
        return new Libraries.Services.DynamicLink.DynamicLinkParameters
        {
            InvitationCode = query[DynamicLinkConstants.InvitationCode],
            NavigationTab = query[DynamicLinkConstants.MainPage],
            NavigationPage = query[DynamicLinkConstants.NavigationPage]
        };
    }
}
