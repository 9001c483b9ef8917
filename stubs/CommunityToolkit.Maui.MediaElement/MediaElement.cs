// Stand-in for CommunityToolkit.Maui.Views.MediaElement: a media player view that keeps its source, position and play state; no media is decoded here.
using CommunityToolkit.Maui.Core.Primitives;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views;

public class MediaElement : View
{
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement),
            propertyChanged: (bindable, _, _) => ((MediaElement)bindable).OnSourceChanged());

    public static readonly BindableProperty AspectProperty =
        BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

    public static readonly BindableProperty PositionProperty =
        BindableProperty.Create(nameof(Position), typeof(TimeSpan), typeof(MediaElement), TimeSpan.Zero, BindingMode.TwoWay);

    public static readonly BindableProperty ShouldAutoPlayProperty =
        BindableProperty.Create(nameof(ShouldAutoPlay), typeof(bool), typeof(MediaElement), false);

    public static readonly BindableProperty ShouldKeepScreenOnProperty =
        BindableProperty.Create(nameof(ShouldKeepScreenOn), typeof(bool), typeof(MediaElement), false);

    public static readonly BindableProperty ShouldShowPlaybackControlsProperty =
        BindableProperty.Create(nameof(ShouldShowPlaybackControls), typeof(bool), typeof(MediaElement), true);

    public static readonly BindableProperty CurrentStateProperty =
        BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.None);

    public event EventHandler MediaOpened;
#pragma warning disable CS0067 // raised by a platform player when a stream fails or ends; none runs here
    public event EventHandler MediaFailed;
    public event EventHandler MediaEnded;
#pragma warning restore CS0067
    public event EventHandler SeekCompleted;

    public MediaSource Source
    {
        get => (MediaSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public Aspect Aspect
    {
        get => (Aspect)GetValue(AspectProperty);
        set => SetValue(AspectProperty, value);
    }

    public TimeSpan Position
    {
        get => (TimeSpan)GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }

    public bool ShouldAutoPlay
    {
        get => (bool)GetValue(ShouldAutoPlayProperty);
        set => SetValue(ShouldAutoPlayProperty, value);
    }

    public bool ShouldKeepScreenOn
    {
        get => (bool)GetValue(ShouldKeepScreenOnProperty);
        set => SetValue(ShouldKeepScreenOnProperty, value);
    }

    public bool ShouldShowPlaybackControls
    {
        get => (bool)GetValue(ShouldShowPlaybackControlsProperty);
        set => SetValue(ShouldShowPlaybackControlsProperty, value);
    }

    public MediaElementState CurrentState
    {
        get => (MediaElementState)GetValue(CurrentStateProperty);
        private set => SetValue(CurrentStateProperty, value);
    }

    /// <summary>A new source counts as opened at once: MediaOpened fires and, with ShouldAutoPlay, playing starts.</summary>
    void OnSourceChanged()
    {
        if (Source is null)
        {
            CurrentState = MediaElementState.None;
            return;
        }
        // Goes straight to Playing or Paused and raises MediaOpened at once, with no Opening
        // state; the toolkit's player raises MediaOpened only after the platform has loaded the
        // media.
        CurrentState = ShouldAutoPlay ? MediaElementState.Playing : MediaElementState.Paused;
        MediaOpened?.Invoke(this, EventArgs.Empty);
    }

    public void Play() => CurrentState = MediaElementState.Playing;

    public void Pause() => CurrentState = MediaElementState.Paused;

    public void Stop()
    {
        CurrentState = MediaElementState.Stopped;
        Position = TimeSpan.Zero;
    }

    public Task SeekTo(TimeSpan position)
    {
        // Moves at once and raises SeekCompleted synchronously; the toolkit completes a seek only
        // when the platform player reports it.
        Position = position;
        SeekCompleted?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }
}
