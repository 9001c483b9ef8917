namespace velvivan.Views.Journeys;

public partial class MapDetailPage : ContentPage
{
    public MapDetailPage()
    {
        // Builds the XAML; each level reaches the selection command through the MapDetail name.
        InitializeComponent();
    }
}
