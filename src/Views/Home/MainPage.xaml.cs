/*
 * Tabbed page whose constructor only loads the content defined in its XAML markup.
 */
using velvivan.ViewModels.Home;

namespace velvivan.Views.Home;

public partial class MainPage : TabbedPage
{
    public MainPage()
    {
        // Elements named in the markup are only set after this call.
        InitializeComponent();
    }
}
