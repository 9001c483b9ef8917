namespace velvivan.Views.Me;

public partial class UnsubscribeFormPage : ContentPage
{
    public UnsubscribeFormPage()
    {
        // Builds the XAML-declared layout; named controls stay null until this runs.
        InitializeComponent();
    }
}
