/*
 * A MAUI page whose only code loads the layout declared in its XAML.
 */
using CommunityToolkit.Maui.Core;
using velvivan.Views.Templates.Navigation;

namespace velvivan.Views.Learning;

public partial class PostListPage : ContentPage
{
    public PostListPage()
    {
        InitializeComponent();
    }
}
