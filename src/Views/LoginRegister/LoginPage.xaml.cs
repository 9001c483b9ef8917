/*
 * Code-behind for a MAUI content page whose constructor only builds the layout declared in its
 * paired XAML.
 */
using Prism.Ioc;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace velvivan.Views.LoginRegister
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Named XAML elements stay unset until this call runs, so it must come first.
            InitializeComponent();
        }
    }
}
