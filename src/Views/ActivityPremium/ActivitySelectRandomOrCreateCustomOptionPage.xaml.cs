namespace velvivan.Views.ActivityPremium;

public partial class ActivitySelectRandomOrCreateCustomOptionPage : ContentPage
{
    public ActivitySelectRandomOrCreateCustomOptionPage()
    {
        // Builds the XAML; the options reach their command through the CustomOption name.
        InitializeComponent();
    }
}
