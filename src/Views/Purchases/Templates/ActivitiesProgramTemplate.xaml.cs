/*
 * Code-behind for a templated view whose content is defined in compiled XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace velvivan.Views.Purchases.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ActivitiesProgramTemplate : TemplatedView
{
	public ActivitiesProgramTemplate()
	{
		// Loads the markup from the companion XAML file.
		InitializeComponent();
	}
}
