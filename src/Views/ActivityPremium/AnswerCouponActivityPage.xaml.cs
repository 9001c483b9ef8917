/*
 * Code-behind for a XAML content page that only loads its markup.
 */
using System.CodeDom.Compiler;

namespace velvivan.Views.ActivityPremium;

public partial class AnswerCouponActivityPage : ContentPage
{
	public AnswerCouponActivityPage()
	{
        // Builds the XAML-declared controls; named elements are null before this runs.
        InitializeComponent();
    }
}
