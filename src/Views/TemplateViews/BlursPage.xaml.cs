namespace velvivan.Views.TemplateViews
{
    public partial class BlursPage : ContentPage
    {
        public BlursPage()
        {
            // Builds the XAML layout; the page shows the acrylic blur samples.
            InitializeComponent();
        }
    }
}
