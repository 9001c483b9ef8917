/*
 * Code-behind for a XAML page whose constructor only loads its markup.
 */
using velvivan.ViewModels.Walkthrough;
using velvivan.Views.Templates.Base;
using velvivan.Views.Templates.Buttons;

namespace velvivan.Views.Walkthrough;

public partial class WalkthroughPage
{
	public WalkthroughPage()
	{
		// Creates the controls declared in the page's XAML.
		InitializeComponent();
	}
}
