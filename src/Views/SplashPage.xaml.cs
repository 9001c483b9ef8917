/*
 * MAUI content page whose code-behind only builds its XAML-declared UI, holding no state.
 */
using velvivan.ViewModels;

namespace velvivan.Views;

public partial class SplashPage : ContentPage
{
   
    public SplashPage()
    {
        InitializeComponent();
      
    }
}
