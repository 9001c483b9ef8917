// Stand-in for Plugin.MediaManager: the player's states, repeat modes and event arguments.
using MediaManager.Library;
using MediaManager.Player;

namespace MediaManager.Player
{
    /// <summary>
    /// The plugin also has Buffering, which this stub lacks and never enters.
    /// </summary>
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Playing,
        Paused,
        Failed,
    }
}

namespace MediaManager.Playback
{
    /// <summary>
    /// The plugin also has All, which repeats the whole queue.
    /// </summary>
    public enum RepeatMode
    {
        Off,
        One,
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state)
        {
            State = state;
        }

        public MediaPlayerState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position)
        {
            Position = position;
        }

        public TimeSpan Position { get; }
    }
}

namespace MediaManager.Media
{
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(IMediaItem mediaItem)
        {
            MediaItem = mediaItem;
        }

        public IMediaItem MediaItem { get; }
    }
}
