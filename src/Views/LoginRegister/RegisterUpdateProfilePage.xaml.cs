/*
 * Code-behind for a MAUI content page whose layout and controls come entirely from the linked XAML
 * file, adding no behavior of its own.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
namespace velvivan.Views.LoginRegister;
[XamlFilePath("Views\\LoginRegister\\RegisterUpdateProfilePage.xaml")]
public partial class RegisterUpdateProfilePage : ContentPage
{
	public RegisterUpdateProfilePage()
	{
		// Builds the controls declared in XAML; any x:Name fields stay null until this call
		// returns.
		InitializeComponent();
	}
}
