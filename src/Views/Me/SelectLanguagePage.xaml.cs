/*
 * Code-behind whose only job is loading its XAML layout when constructed.
 */
using DryIoc;
using velvivan.ViewModels.Me;

namespace velvivan.Views.Me;

public partial class SelectLanguagePage : velvivan.Views.Base.PageBase
{
	public SelectLanguagePage()
	{
		// Builds the controls declared in the XAML.
		this.InitializeComponent();
	}
}
