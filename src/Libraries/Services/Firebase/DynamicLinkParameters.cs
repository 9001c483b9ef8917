/*
 * Holds an optional invitation code, navigation page and navigation tab.
 */
namespace velvivan.Libraries.Services.Firebase;

public class DynamicLinkParameters
{
    public string? InvitationCode { get; set; }
    public string? NavigationPage { get; set; }
    public string? NavigationTab { get; set; }
}
