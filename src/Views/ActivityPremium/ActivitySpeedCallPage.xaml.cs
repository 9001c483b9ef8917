using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.ViewModels.ActivityPremium;

namespace velvivan.Views.ActivityPremium;

/// <summary>
/// The page is its view model's animation listener: it runs the answer timer bar over the
/// activity's time to answer, in seconds, for each question.
/// </summary>
public partial class ActivitySpeedCallPage : ContentPage, IAnimationListener
{
    private const string TimerAnimation = "SpeedCallTimer";

    public ActivitySpeedCallPage()
    {
        // Builds the XAML; the answers reach their command through the SpeedCall name.
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (BindingContext is ActivitySpeedCallPageViewModel viewModel)
            viewModel.Listener = this;
    }

    /// <summary>
    /// Runs the bar from where it stands to full. Without a time to answer the bar stays still.
    /// </summary>
    public void Play()
    {
        var seconds = (BindingContext as ActivitySpeedCallPageViewModel)?.UserActivity?.Activity?.TimeToAnswer;
        if (seconds is not > 0)
            return;

        var start = TimerBar.Progress;
        new Animation(value => TimerBar.Progress = value, start, 1)
            .Commit(TimerBar, TimerAnimation, length: (uint)((1 - start) * seconds.Value * 1000), easing: Easing.Linear);
    }

    public void Pause() => TimerBar.AbortAnimation(TimerAnimation);

    public void Stop() => TimerBar.AbortAnimation(TimerAnimation);

    public void Restart()
    {
        TimerBar.AbortAnimation(TimerAnimation);
        TimerBar.Progress = 0;
        Play();
    }
}
