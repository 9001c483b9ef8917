/*
 * Code-behind for a content page whose constructor only builds its XAML-declared layout.
 */
namespace velvivan.Views.Learning;

public partial class PostQuizResultsPage : ContentPage
{
	public PostQuizResultsPage()
	{
		InitializeComponent();
	}
}
