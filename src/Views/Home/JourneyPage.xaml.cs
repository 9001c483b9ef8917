/*
 * Code-behind for the journey page; the constructor loads its XAML-declared layout.
 */
namespace velvivan.Views.Home;

public partial class JourneyPage
{
    public JourneyPage()
    {
        InitializeComponent();
    }
}
