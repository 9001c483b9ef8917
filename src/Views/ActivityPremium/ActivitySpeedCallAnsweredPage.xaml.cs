namespace velvivan.Views.ActivityPremium;

public partial class ActivitySpeedCallAnsweredPage : ContentPage
{
    public ActivitySpeedCallAnsweredPage()
    {
        // Builds the XAML; the answer colours read both players' picks through the SpeedCallAnswered name.
        InitializeComponent();
    }
}
