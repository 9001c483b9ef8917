/*
 * Code-behind for a XAML page whose constructor only loads its markup.
 */
namespace velvivan.Views.InitialQuiz
{
    public partial class BalanceRelationshipQuizPage : ContentPage
    {
        public BalanceRelationshipQuizPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
