// Stand-in for CommunityToolkit.Maui.Core: the status bar content style StatusBarBehavior takes.
namespace CommunityToolkit.Maui.Core;

public enum StatusBarStyle
{
    Default,
    LightContent,
    DarkContent
}
