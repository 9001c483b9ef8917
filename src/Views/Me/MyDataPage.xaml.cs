/*
 * A MAUI page deriving from PageBase whose constructor only loads its XAML-defined layout.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using InputKit.Shared.Validations;
using InputKit.Shared.Controls;
using velvivan.Libraries.i18n;
using velvivan.Views.Templates.Base;
using velvivan.Views.Templates.Buttons;
using velvivan.Views.Templates.Navigation;
using UraniumUI.Material.Controls;
using velvivan.ViewModels.Me;

namespace velvivan.Views.Me
{
    public partial class MyDataPage : Base.PageBase
    {
        public MyDataPage()
        {
            // The XAML-generated InitializeComponent must run before any named element is touched,
            // or those fields stay null.
            InitializeComponent();
        }
    }
}
