/*
 * Holds an invitation code plus a navigation page and tab, all nullable.
 */
namespace velvivan.Libraries.Services.DynamicLink;

public class DynamicLinkParameters
{
    public string? InvitationCode { get; set; }
    public string? NavigationPage { get; set; }
    public string? NavigationTab { get; set; }
}
