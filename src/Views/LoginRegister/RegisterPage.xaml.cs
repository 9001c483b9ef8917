/*
 * Code-behind for a content page; its constructor only loads the page's XAML-declared layout.
 */
using velvivan.ViewModels.LoginRegister;

namespace velvivan.Views.LoginRegister;

public partial class RegisterPage : ContentPage
{
    public RegisterPage()
    {
        InitializeComponent();
    }
}
