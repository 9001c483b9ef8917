/*
 * Code-behind for a MAUI content page whose constructor only loads the layout declared in its
 * XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Xe.AcrylicView;

namespace velvivan.Views.ActivityPremium;

public partial class ActivityMultipleCategorizedPreviewPage : ContentPage
{
    public ActivityMultipleCategorizedPreviewPage()
    {
        // Builds the XAML-declared controls, so any code using named elements must come after this
        // call.
        InitializeComponent();
    }
}
