/*
 * Code-behind whose constructor builds the daily card page from its XAML markup.
 */
using velvivan.Models.UserActivity;
using velvivan.ViewModels.Card;

namespace velvivan.Views.Cards;

public partial class DailyCardPage : Base.PageBase
{
    public DailyCardPage()
	{
		// Creates the controls declared in the page's XAML.
		InitializeComponent();
	}
}
