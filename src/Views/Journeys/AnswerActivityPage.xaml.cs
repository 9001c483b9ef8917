/*
 * Code-behind page whose constructor only builds its XAML-declared layout.
 */
using velvivan.ViewModels.Journeys;

namespace velvivan.Views.Journeys;

public partial class AnswerActivityPage : ContentPage
{
    public AnswerActivityPage()
    {
        // Named XAML elements stay unset until this generated call runs.
        InitializeComponent();
    }
}
