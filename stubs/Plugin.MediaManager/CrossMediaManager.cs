// Stand-in for Plugin.MediaManager: the process-wide player.
namespace MediaManager;

public static class CrossMediaManager
{
    public static IMediaManager Current { get; } = new MediaManagerImplementation();
}
