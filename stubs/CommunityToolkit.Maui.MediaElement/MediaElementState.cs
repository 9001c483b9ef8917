// Stand-in for CommunityToolkit.Maui.Core.Primitives.MediaElementState: the play state MediaElement keeps.
namespace CommunityToolkit.Maui.Core.Primitives;

public enum MediaElementState
{
    None,
    Opening,
    Playing,
    Paused,
    Stopped,
    Failed
}
