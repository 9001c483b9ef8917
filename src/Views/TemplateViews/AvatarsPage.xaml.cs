namespace velvivan.Views.TemplateViews;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using FFImageLoading.Maui;
using FFImageLoading.Svg.Maui;
using Microsoft.Maui;


/// <summary>Page for displaying the avatar templates in their different sizes.</summary>
public partial class AvatarsPage : ContentPage
{
	public AvatarsPage()
	{
		// Builds the avatar rows declared in the XAML; without it the page stays empty.
		InitializeComponent();
	}
}
