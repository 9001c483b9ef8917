namespace velvivan.Views.Purchases;

public partial class OthersPlansPage : ContentPage
{
    public OthersPlansPage()
    {
        // Builds the XAML; the packs reach the selection command through the OthersPlans name.
        InitializeComponent();
    }
}
