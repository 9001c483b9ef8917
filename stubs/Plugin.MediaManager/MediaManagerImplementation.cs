// Stand-in for Plugin.MediaManager: plays no sound, but keeps the item, state, position and duration a player keeps
// and raises StateChanged and PositionChanged as they change. Nothing plays to an end, so MediaItemFinished never fires.
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager;

public class MediaManagerImplementation : IMediaManager
{
    private IMediaItem _mediaItem;

    public event EventHandler<StateChangedEventArgs> StateChanged;
    public event EventHandler<PositionChangedEventArgs> PositionChanged;
    public event EventHandler<MediaItemEventArgs> MediaItemFinished { add { } remove { } }

    public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
    public TimeSpan Position { get; private set; }
    /// <summary>Zero while the length of the item is unknown; nothing is decoded here, so it stays unknown.</summary>
    public TimeSpan Duration => TimeSpan.Zero;
    public TimeSpan StepSizeForward { get; set; } = TimeSpan.FromSeconds(10);
    public TimeSpan StepSizeBackward { get; set; } = TimeSpan.FromSeconds(10);
    public RepeatMode RepeatMode { get; set; }
    public float Speed { get; set; } = 1;
    public bool AutoPlay { get; set; } = true;

    public Task<IMediaItem> Play(string uri)
    {
        _mediaItem = new MediaItem(uri);
        SetState(MediaPlayerState.Loading);
        SetPosition(TimeSpan.Zero);
        SetState(AutoPlay ? MediaPlayerState.Playing : MediaPlayerState.Paused);
        return Task.FromResult(_mediaItem);
    }

    public Task Play()
    {
        if (_mediaItem != null) SetState(MediaPlayerState.Playing);
        return Task.CompletedTask;
    }

    public Task Pause()
    {
        if (_mediaItem != null) SetState(MediaPlayerState.Paused);
        return Task.CompletedTask;
    }

    public Task Stop()
    {
        if (_mediaItem == null) return Task.CompletedTask;
        SetState(MediaPlayerState.Stopped);
        SetPosition(TimeSpan.Zero);
        return Task.CompletedTask;
    }

    public Task PlayPause() => State == MediaPlayerState.Playing ? Pause() : Play();

    public Task StepForward() => SeekTo(Position + StepSizeForward);

    public Task StepBackward() => SeekTo(Position - StepSizeBackward);

    public Task SeekTo(TimeSpan position)
    {
        if (_mediaItem == null) return Task.CompletedTask;
        SetPosition(position < TimeSpan.Zero ? TimeSpan.Zero : position);
        return Task.CompletedTask;
    }

    private void SetState(MediaPlayerState state)
    {
        State = state;
        StateChanged?.Invoke(this, new StateChangedEventArgs(state));
    }

    private void SetPosition(TimeSpan position)
    {
        Position = position;
        PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
    }
}
