/*
 * Code-behind that builds this page's XAML-defined content when constructed.
 */
using velvivan.ViewModels.Journeys;
using velvivan.Views.Base;

namespace velvivan.Views.Journeys;

public partial class MapActivitiesPage : PageBase
{
    public MapActivitiesPage()
    {
        InitializeComponent();
    }
}
