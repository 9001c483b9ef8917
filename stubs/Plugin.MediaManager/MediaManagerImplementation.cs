// Stand-in for Plugin.MediaManager: plays no sound, but keeps the item, state, position and duration a player keeps
// and raises StateChanged and PositionChanged as they change. Nothing is decoded, so the duration is not the media's:
// every loaded item is taken to last ten minutes. While it plays, its position moves on a second each second; at the
// end MediaItemFinished fires.
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager;

public class MediaManagerImplementation : IMediaManager
{
    private static readonly TimeSpan ItemLength = TimeSpan.FromMinutes(10);
    private IMediaItem _mediaItem;
    private readonly Timer _clock;

    public MediaManagerImplementation()
    {
        _clock = new Timer(_ => Tick(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }

    public event EventHandler<StateChangedEventArgs> StateChanged;
    public event EventHandler<PositionChangedEventArgs> PositionChanged;
    public event EventHandler<MediaItemEventArgs> MediaItemFinished;

    public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
    public TimeSpan Position { get; private set; }
    public TimeSpan Duration => _mediaItem == null ? TimeSpan.Zero : ItemLength;
    public TimeSpan StepSizeForward { get; set; } = TimeSpan.FromSeconds(10);
    public TimeSpan StepSizeBackward { get; set; } = TimeSpan.FromSeconds(10);
    /// <summary>
    /// RepeatMode and Speed are only stored here. With One, the item is not replayed at its end.
    /// With any Speed, Tick still moves Position one second each second.
    /// </summary>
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
        SetPosition(position < TimeSpan.Zero ? TimeSpan.Zero : position > Duration ? Duration : position);
        return Task.CompletedTask;
    }

    private void Tick()
    {
        if (State != MediaPlayerState.Playing || Position >= Duration) return;
        SetPosition(Position + TimeSpan.FromSeconds(1) < Duration ? Position + TimeSpan.FromSeconds(1) : Duration);
        // MediaItemFinished fires when Position reaches the fixed length. State stays Playing and
        // nothing restarts, so later ticks return early.
        if (Position >= Duration) MediaItemFinished?.Invoke(this, new MediaItemEventArgs(_mediaItem));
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
