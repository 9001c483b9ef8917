/*
 * Code-behind for a page whose only work is loading its XAML layout.
 */
using velvivan.ViewModels.ActivityPremium;

namespace velvivan.Views.ActivityPremium;

public partial class ActivityMultipleCategorizedAnswerPage : ContentPage
{
	public ActivityMultipleCategorizedAnswerPage()
	{
		// Named XAML elements exist only after this call.
		InitializeComponent();
	}
}
