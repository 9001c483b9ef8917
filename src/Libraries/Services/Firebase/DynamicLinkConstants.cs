/*
 * Key names for dynamic link values: invitation code, main page and navigation page.
 */
namespace velvivan.Libraries.Services.Firebase;

public class DynamicLinkConstants
{
    public const string InvitationCode = "invitation_code";
    public const string MainPage = "main_page";
    public const string NavigationPage = "navigation_page";
}
