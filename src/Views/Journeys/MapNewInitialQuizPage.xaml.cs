/*
 * Builds a MAUI content page whose layout is declared in XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace velvivan.Views.Journeys;

public partial class MapNewInitialQuizPage : ContentPage
{
    public MapNewInitialQuizPage()
	{
		// Named XAML elements are usable only after this call.
		InitializeComponent();
	}
}
