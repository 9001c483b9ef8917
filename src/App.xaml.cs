/*
 * Defines the MAUI application class; its constructor loads the paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace velvivan
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
