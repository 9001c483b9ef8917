/*
 * Page code-behind deriving from PageBase that only builds its XAML-declared controls when
 * constructed.
 */
using velvivan.Views.Base;

namespace velvivan.Views.Home;

public partial class HomePage : PageBase
{
	public HomePage()
	{
		InitializeComponent();
	}
}
