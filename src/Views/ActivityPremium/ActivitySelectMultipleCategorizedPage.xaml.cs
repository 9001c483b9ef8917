/*
 * Code-behind for a XAML content page that holds no logic beyond loading its markup.
 */
using Prism.Commands;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Models.Activities;
using velvivan.Models.UserActivity;
using velvivan.Views.Templates.Navigation;

namespace velvivan.Views.ActivityPremium;

public partial class ActivitySelectMultipleCategorizedPage : ContentPage
{
    public ActivitySelectMultipleCategorizedPage()
    {
        // Builds the page's elements from its XAML, so it must run before any of them are used.
        InitializeComponent();
    }
}
