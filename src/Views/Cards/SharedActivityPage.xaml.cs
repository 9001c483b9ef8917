/*
 * Code-behind for a .NET MAUI page whose constructor only loads its XAML-defined layout.
 */
using Microsoft.Maui.Controls;

namespace velvivan.Views.Cards
{
    public partial class SharedActivityPage : ContentPage
    {
        public SharedActivityPage()
        {
            InitializeComponent();
        }
    }
}
