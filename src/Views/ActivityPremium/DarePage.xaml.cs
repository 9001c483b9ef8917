/*
 * Code-behind for a content page; its parameterless constructor only loads the page's XAML layout.
 */
using velvivan.Libraries;
using velvivan.ViewModels.ActivityPremium;

namespace velvivan.Views.ActivityPremium;

public partial class DarePage : ContentPage
{
	public DarePage(
        ) {
		InitializeComponent();
	}
}
