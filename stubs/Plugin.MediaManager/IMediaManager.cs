// Stand-in for Plugin.MediaManager: the player members the app calls.
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager;

public interface IMediaManager
{
    event EventHandler<StateChangedEventArgs> StateChanged;
    event EventHandler<PositionChangedEventArgs> PositionChanged;
    event EventHandler<MediaItemEventArgs> MediaItemFinished;

    MediaPlayerState State { get; }
    TimeSpan Position { get; }
    TimeSpan Duration { get; }
    TimeSpan StepSizeForward { get; set; }
    TimeSpan StepSizeBackward { get; set; }
    RepeatMode RepeatMode { get; set; }
    float Speed { get; set; }
    bool AutoPlay { get; set; }

    Task<IMediaItem> Play(string uri);
    Task Play();
    Task Pause();
    Task Stop();
    Task PlayPause();
    Task StepForward();
    Task StepBackward();
    Task SeekTo(TimeSpan position);
}
