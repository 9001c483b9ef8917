/*
 * A MAUI page whose constructor only loads the layout declared in its XAML.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using velvivan.ViewModels;

namespace velvivan.Views;

public partial class TemplatePage :ContentPage
{
	public TemplatePage()
	{
		// Must run first so that named XAML elements exist before any use.
		InitializeComponent();
	}
}
