/*
 * Code-behind for a content page whose constructor only loads its XAML-defined layout.
 */
using velvivan.Libraries.i18n;

namespace velvivan.Views.Journeys;

public partial class MapSelfEvaluationPage : ContentPage
{

	public MapSelfEvaluationPage()
	{
		InitializeComponent();
	}


}
