/*
 * MAUI content page whose layout is declared in XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Home
{
    public partial class MePage : global::Microsoft.Maui.Controls.ContentPage
    {
        public MePage()
        {
            // Without this call the XAML-declared controls are never built.
            this.InitializeComponent();
        }
    }
}
