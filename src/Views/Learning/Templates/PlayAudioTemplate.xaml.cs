/*
 * Plays one audio URL through the shared CrossMediaManager player and reflects its state in a
 * play/pause button, two step buttons, a slider and two time labels. Setting UrlResource to a
 * non-empty string sets step sizes and repeat mode, subscribes this view's handlers to the
 * player's events, starts playback and wires the buttons to step and play/pause commands. Player
 * events are marshalled to the main thread before controls change, and slider values are in ticks
 * so position and duration map onto it directly. Setting Polling to false stops the player, and
 * Dispose stops it and removes the handlers.
 */
using MediaManager;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using velvivan.Controls.Components;
using velvivan.Libraries.Session;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;

namespace velvivan.Views.Learning.Templates;

public partial class PlayAudioTemplate : ContentView, IDisposable
{
  /// <summary>
  /// Only a change to false acts, by stopping the shared player; a change to true does nothing.
  /// </summary>
  public static readonly BindableProperty PollingProperty =
      BindableProperty.Create("Polling", typeof(bool), typeof(PlayAudioTemplate),
          propertyChanged: PollingPropertyChanged);

  public bool Polling
  {
    get => (bool)GetValue(PollingProperty);
    set
    {
      // Equal values return early, so no PropertyChanged notification is raised for them.
      if (Polling == value) return;

      SetValue(PollingProperty, value);
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Only a non-empty string starts playback setup; the empty default and null are ignored by the
  /// change callback.
  /// </summary>
  public static readonly BindableProperty UrlResourceProperty =
      BindableProperty.Create("UrlResource", typeof(string), typeof(PlayAudioTemplate), string.Empty,
          propertyChanged: UrlPropertyChanged);

  public string UrlResource
  {
    get => (string)GetValue(UrlResourceProperty);
    set
    {
      if (string.Equals(UrlResource, value, StringComparison.Ordinal)) return;

      SetValue(UrlResourceProperty, value);
      OnPropertyChanged();
    }
  }

  public static readonly BindableProperty PositionProperty =
      BindableProperty.Create("Position", typeof(TimeSpan), typeof(PlayAudioTemplate),
          default(TimeSpan),
          BindingMode.TwoWay, propertyChanged: PositionPropertyChanged);

  public TimeSpan Position
  {
    get => (TimeSpan)GetValue(PositionProperty);
    set
    {
      if (TimeSpan.Equals(Position, value)) return;

      SetValue(PositionProperty, value);
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// The hex string is parsed by Color.FromArgb only when the value changes, so the default does
  /// not reach the slider through the callback.
  /// </summary>
  public static readonly BindableProperty SliderColorProperty =
      BindableProperty.Create("SliderColor", typeof(string), typeof(PlayAudioTemplate), "#151515",
          propertyChanged: SliderColorPropertyChanged);

  public string SliderColor
  {
    get => (string)GetValue(SliderColorProperty);
    set
    {
      if (string.Equals(SliderColor, value, StringComparison.Ordinal)) return;

      SetValue(SliderColorProperty, value);
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Read only once, when playback starts in the UrlResource callback, so it must be set before
  /// UrlResource to reach the media item.
  /// </summary>
  public static readonly BindableProperty TitleTextProperty =
      BindableProperty.Create("TitleText", typeof(string), typeof(PlayAudioTemplate));

  public string TitleText
  {
    get => (string)GetValue(TitleTextProperty);
    set
    {
      if (string.Equals(TitleText, value, StringComparison.Ordinal)) return;

      SetValue(TitleTextProperty, value);
      OnPropertyChanged();
    }
  }

  /// <summary>
  /// Like TitleText, copied into the media item only at playback start, so later changes are not
  /// applied.
  /// </summary>
  public static readonly BindableProperty ImageProperty =
      BindableProperty.Create("Image", typeof(string), typeof(PlayAudioTemplate));

  public string Image
  {
    get => (string)GetValue(ImageProperty);
    set
    {
      if (string.Equals(Image, value, StringComparison.Ordinal)) return;

      SetValue(ImageProperty, value);
      OnPropertyChanged();
    }
  }

  public PlayAudioTemplate()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Being async void, any exception here cannot reach the caller, so all failures are reported and
  /// logged instead.
  /// </summary>
  private static async void UrlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    try
    {
      if (bindable is not PlayAudioTemplate control)
        return;

      if (newValue is not string url || string.IsNullOrEmpty(url))
        return;

      // These step sizes drive the forward (30 s) and rewind (15 s) commands assigned below.
      CrossMediaManager.Current.StepSizeForward = new TimeSpan(0, 0, 30);
      CrossMediaManager.Current.StepSizeBackward = new TimeSpan(0, 0, 15);
      // Handlers are instance methods of this control on a shared player, and Dispose is what
      // removes them.
      CrossMediaManager.Current.StateChanged += control.Current_OnStateChanged;
      CrossMediaManager.Current.PositionChanged += control.Current_PositionChanged;
      CrossMediaManager.Current.MediaItemFinished += control.Current_OnItemFinishChanged;
      CrossMediaManager.Current.RepeatMode = RepeatMode.One;

      // On Android, speed is reset to normal and AutoPlay turned off before the item is loaded.
      if (DeviceInfo.Platform == DevicePlatform.Android)
      {
        CrossMediaManager.Current.Speed = 1;
        CrossMediaManager.Current.AutoPlay = false;
      }

      // Play returns the media item, whose title and album image are filled in below.
      var media = await CrossMediaManager.Current.Play(url);

      // On iOS playback is paused straight away, so listening waits for the play/pause button.
      if (DeviceInfo.Platform == DevicePlatform.iOS)
        await CrossMediaManager.Current.Pause();

      if (!string.IsNullOrEmpty(control.TitleText))
        media.Title = control.TitleText;

      if (!string.IsNullOrEmpty(control.Image))
        media.AlbumImageUri = control.Image;

      // Commands are assigned only after Play succeeds; if setup throws, the buttons keep whatever
      // commands they had.
      control.ForwardButton.Command = new DelegateCommand(async () => await CrossMediaManager.Current.StepForward());
      control.PlayPauseButton.Command = new DelegateCommand(async () => await CrossMediaManager.Current.PlayPause());
      control.RewindButton.Command = new DelegateCommand(async () => await CrossMediaManager.Current.StepBackward());
    }
    catch (Exception ex)
    {
      Crashes.TrackError(ex);
      LocalEnv.Instance.Log.Info("Error setting up PlayAudioTemplate: " + ex.Message);
    }
  }


  private static void PositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
  }

  private static void PollingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (bindable is not PlayAudioTemplate || newValue is not bool visible) return;
    if (visible) return;

    CrossMediaManager.Current.Stop();
  }

  private static void SliderColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (bindable is not PlayAudioTemplate control ||
        newValue is not string color)
      return;

    // Colours the filled part of the slider's track.
    control.SliderPlayDisplay.MinimumTrackColor = Color.FromArgb(color);
  }

  private async void SliderPlayDisplay_OnDragCompleted(object sender, EventArgs e)
  {
    if (sender is not Slider control)
      return;

    // Slider values are ticks, so for example a drag to 900,000,000 seeks to 90 seconds.
    await CrossMediaManager.Current.SeekTo(TimeSpan.FromTicks((long)control.Value));
  }

  private void SetupCurrentMediaPositionData(TimeSpan currentPlaybackPosition)
  {
    // With a duration of 4:30 and position 1:10, hours are zero, so the labels show "01:10" and
    // remaining "03:20"; a 1:05:00 duration keeps the hh:mm:ss form.
    var timeFormat = @"hh\:mm\:ss";
    var duration = CrossMediaManager.Current.Duration;

    if (duration.Hours <= 0)
      timeFormat = @"mm\:ss";

    var remainingPosition = duration - currentPlaybackPosition;

    CurrenPosition.Text = currentPlaybackPosition.ToString(timeFormat) ?? "";
    PositionLabel.Text = remainingPosition.ToString(timeFormat) ?? "";
    // Maximum is set to the duration in ticks when playing starts, so the thumb sits
    // proportionally.
    SliderPlayDisplay.Value = currentPlaybackPosition.Ticks;
  }

  private void SetupCurrentMediaPlayerState(MediaPlayerState currentPlayerState)
  {
    switch (currentPlayerState)
    {
      // While loading, the play button is hidden and the slider reset to the start.
      case MediaPlayerState.Loading:
        MainThread.BeginInvokeOnMainThread(() =>
        {
          PlayPauseButton.IsVisible = false;
          SliderPlayDisplay.Value = 0;
        });

        break;

      case MediaPlayerState.Playing:
        // Until the duration is known, Playing updates nothing, so the slider Maximum is only ever
        // set to a positive value.
        if (CrossMediaManager.Current.Duration.Ticks <= 0)
          return;

        MainThread.BeginInvokeOnMainThread(() =>
        {
          PlayPauseButton.IsVisible = true;
          ForwardButton.IsVisible = true;
          RewindButton.IsVisible = true;
          SliderPlayDisplay.Maximum = CrossMediaManager.Current.Duration.Ticks;
          PlayPauseButton.Source = "pause.svg";
        });

        break;

      // Stopped only swaps the icon and leaves button visibility as it was.
      case MediaPlayerState.Stopped:
        MainThread.BeginInvokeOnMainThread(() => PlayPauseButton.Source = "play.svg");
        break;

      case MediaPlayerState.Paused:
        MainThread.BeginInvokeOnMainThread(() =>
        {
          PlayPauseButton.IsVisible = true;
          PlayPauseButton.Source = "play.svg";
        });
        break;
      // On failure the step buttons are hidden but play stays visible so the user can try again.
      case MediaPlayerState.Failed:
        MainThread.BeginInvokeOnMainThread(() =>
        {
          PlayPauseButton.IsVisible = true;
          ForwardButton.IsVisible = false;
          RewindButton.IsVisible = false;
          PlayPauseButton.Source = "play.svg";
        });
        break;
    }
  }

  private void Current_PositionChanged(object sender, PositionChangedEventArgs e)
  {
    // Position updates rewrite labels and slider, so they run on the main thread.
    MainThread.BeginInvokeOnMainThread(() => { SetupCurrentMediaPositionData(e.Position); });
  }

  private void Current_OnStateChanged(object sender, StateChangedEventArgs e)
  {
    MainThread.BeginInvokeOnMainThread(() =>
    {
      SetupCurrentMediaPlayerState(e.State);
    });
  }

  private void Current_OnItemFinishChanged(object sender, MediaItemEventArgs e)
  {
    // When the item finishes, the player is paused from the main thread.
    MainThread.BeginInvokeOnMainThread(() => { CrossMediaManager.Current.Pause(); });
  }

  /// <summary>
  /// Stops the shared player and detaches this control's three handlers; errors are reported and
  /// logged rather than thrown.
  /// </summary>
  public void Dispose()
  {
    try
    {
      CrossMediaManager.Current.Stop();
      CrossMediaManager.Current.StateChanged -= Current_OnStateChanged;
      CrossMediaManager.Current.PositionChanged -= Current_PositionChanged;
      CrossMediaManager.Current.MediaItemFinished -= Current_OnItemFinishChanged;
    }
    catch (Exception ex)
    {
      Crashes.TrackError(ex);
      LocalEnv.Instance.Log.Info("Error disposing PlayAudioTemplate: " + ex.Message);
    }
  }
}
