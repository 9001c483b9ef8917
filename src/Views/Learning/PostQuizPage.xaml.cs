/*
 * Code-behind for a page whose layout is defined in XAML.
 */
using velvivan.ViewModels.Learning;

namespace velvivan.Views.Learning;

public partial class PostQuizPage
{
    public PostQuizPage()
    {
        // Builds the XAML-declared controls; they're unusable before this call.
        InitializeComponent();
    }
}
