/*
 * A templated view whose look comes entirely from its compiled XAML markup.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Templates.Avatars;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CheckTemplate : TemplatedView
{
	public CheckTemplate()
	{
		// Builds the elements declared in the paired XAML file.
		InitializeComponent();
	}
}
