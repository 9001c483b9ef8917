/*
 * Code-behind for a partial page whose constructor only builds the controls its markup declares.
 */
using CommunityToolkit.Maui.Views;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.ViewModels.ActivityPremium;

namespace velvivan.Views.ActivityPremium;

public partial class ActivityTruthOrDarePage
{
    public ActivityTruthOrDarePage()
    {
        // Controls declared in markup exist only after this call.
        InitializeComponent();
    }
}
