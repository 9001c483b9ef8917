/*
 * Code-behind for a page that only loads its XAML-declared content.
 */
namespace velvivan.Views.Learning;

public partial class PostQuizInstructionsPage : ContentPage
{
  public PostQuizInstructionsPage()
	{
		InitializeComponent();
	}
}
