/*
 * MAUI page code-behind whose constructor only builds the controls declared in its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace velvivan.Views.FeelU
{
    public partial class FeelUDetailPage : ContentPage
    {
        public FeelUDetailPage()
        {
            InitializeComponent();
        }
    }
}
