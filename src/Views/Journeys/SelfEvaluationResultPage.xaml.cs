namespace velvivan.Views.Journeys;

public partial class SelfEvaluationResultPage : ContentPage
{
    public SelfEvaluationResultPage()
    {
        // Builds the XAML layout; it shows the category's self-evaluation result.
        InitializeComponent();
    }
}
