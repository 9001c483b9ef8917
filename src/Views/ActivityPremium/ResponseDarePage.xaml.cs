namespace velvivan.Views.ActivityPremium;

public partial class ResponseDarePage
{
    /// <summary>
    /// Builds the page's controls from its XAML markup through the generated InitializeComponent.
    /// </summary>
    public ResponseDarePage() => InitializeComponent();
}
