/*
 * Code-behind page deriving from PageBase; its constructor only loads XAML.
 */
using velvivan.Views.Base;

namespace velvivan.Views.Cards;

public partial class CardsPage : PageBase
{
	public CardsPage()
	{
		InitializeComponent();
	}
}
