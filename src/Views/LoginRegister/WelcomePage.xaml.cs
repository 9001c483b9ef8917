namespace velvivan.Views.LoginRegister;

public partial class WelcomePage : ContentPage
{
    public WelcomePage()
    {
        // Builds the XAML; the carousel follows the view model's Position, which its timer advances.
        InitializeComponent();
    }
}
