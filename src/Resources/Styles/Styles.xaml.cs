/*
 * Resource dictionary whose entries come from its paired XAML markup, loaded on construction.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using UraniumUI.Material.Controls;

namespace velvivan.Resources.Styles
{
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Without this call, none of the XAML-declared resources get added.
            InitializeComponent();
        }
    }
}
