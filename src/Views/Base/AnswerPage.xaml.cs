/*
 * Page code-behind that only loads its XAML-declared layout when constructed.
 */
using velvivan.ViewModels.Base;

namespace velvivan.Views.Base;

public partial class AnswerPage : PageBase
{
    public AnswerPage()
    {
        // Builds the XAML elements; they don't exist until this runs.
        InitializeComponent();
    }
}
