/*
 * Code-behind for a XAML content page; the constructor loads its markup.
 */
namespace velvivan.Views.TemplateViews
{
    public partial class EntriesPage : ContentPage
    {
        public EntriesPage()
        {
            InitializeComponent();
        }
    }
}
