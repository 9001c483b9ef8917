using velvivan.Views.Base;

namespace velvivan.Views.Home;

public partial class DiscoverPage : PageBase
{
    public DiscoverPage()
    {
        // MainPage.xaml creates this tab with this constructor; tabs and posts reach their commands
        // through the Discover name.
        InitializeComponent();
    }
}
