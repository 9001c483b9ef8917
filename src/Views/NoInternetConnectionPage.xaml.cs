/*
 * Code-behind for a MAUI content page; its constructor only loads the page's XAML layout.
 */
using velvivan.ViewModels;

namespace velvivan.Views;

public partial class NoInternetConnectionPage : ContentPage
{
    public NoInternetConnectionPage()
    {
        InitializeComponent();
    }
}
