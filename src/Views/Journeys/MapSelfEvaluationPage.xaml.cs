using velvivan.Libraries.i18n;
using velvivan.Libraries.Handlers;

namespace velvivan.Views.Journeys;

public partial class MapSelfEvaluationPage : ContentPage
{

	/// <summary>
	/// No code-behind logic; the XAML binds everything to MapSelfEvaluationPageViewModel.
	/// </summary>
	public MapSelfEvaluationPage()
	{
		InitializeComponent();
	}


}
