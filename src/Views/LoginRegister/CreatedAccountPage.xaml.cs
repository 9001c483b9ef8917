namespace velvivan.Views.LoginRegister;

public partial class CreatedAccountPage : ContentPage
{
    public CreatedAccountPage()
    {
        // Builds the XAML layout; the one button sends the new user on to fill in the profile.
        InitializeComponent();
    }
}
