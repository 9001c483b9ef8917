/*
 * Code-behind for a XAML page whose constructor only builds the markup-defined UI.
 */
namespace velvivan.Views.TemplateViews;

public partial class LabelsPage
{
    public LabelsPage()
    {
        InitializeComponent();
    }
}
