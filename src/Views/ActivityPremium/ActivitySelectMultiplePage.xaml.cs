/*
 * Page built on PageBase whose constructor only loads its XAML-declared layout and controls.
 */
using velvivan.ViewModels.ActivityPremium;
using velvivan.Views.Base;

namespace velvivan.Views.ActivityPremium;

public partial class ActivitySelectMultiplePage : PageBase
{
    public ActivitySelectMultiplePage()
    {
        InitializeComponent();
    }
}
