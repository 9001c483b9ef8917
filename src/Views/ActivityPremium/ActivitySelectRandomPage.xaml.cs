/*
 * Code-behind for a page whose constructor only loads its XAML-defined layout.
 */
using velvivan.ViewModels.ActivityPremium;

namespace velvivan.Views.ActivityPremium;

public partial class ActivitySelectRandomPage : ContentPage
{
    public ActivitySelectRandomPage()
    {
        InitializeComponent();
    }
}
