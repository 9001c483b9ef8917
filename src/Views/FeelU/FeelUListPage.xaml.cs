namespace velvivan.Views.FeelU;

public partial class FeelUListPage : ContentPage
{
    public FeelUListPage()
    {
        // Builds the XAML; the options and gifs reach their command through the FeelUList name.
        InitializeComponent();
    }
}
