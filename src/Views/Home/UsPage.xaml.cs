using velvivan.Views.Base;

namespace velvivan.Views.Home;

public partial class UsPage : PageBase
{
    public UsPage()
    {
        // MainPage.xaml creates this tab with this constructor; category items reach their command
        // through the UsList name.
        InitializeComponent();
    }
}
