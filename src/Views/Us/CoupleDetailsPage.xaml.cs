/*
 * Builds the MAUI page's XAML-defined layout when the page is constructed.
 */
using Microsoft.Maui.Controls;

namespace velvivan.Views.Us;

public partial class CoupleDetailsPage : Base.PageBase
{
    public CoupleDetailsPage()
    {
        InitializeComponent();
    }
}
