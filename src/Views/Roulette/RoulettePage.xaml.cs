/*
 * Code-behind for a page whose XAML markup is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Roulette
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoulettePage
    {
        public RoulettePage()
        {
            // Builds the XAML-declared controls; they cannot be used before this runs.
            InitializeComponent();
        }
    }
}
