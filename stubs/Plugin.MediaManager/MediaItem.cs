// Stand-in for Plugin.MediaManager (MediaManager.Library): the item a Play call loads.
namespace MediaManager.Library;

public interface IMediaItem
{
    string MediaUri { get; }
    string Title { get; set; }
    string AlbumImageUri { get; set; }
}

public class MediaItem : IMediaItem
{
    public MediaItem(string mediaUri)
    {
        MediaUri = mediaUri;
    }

    public string MediaUri { get; }
    public string Title { get; set; }
    public string AlbumImageUri { get; set; }
}
