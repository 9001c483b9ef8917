/*
 * Code-behind for a MAUI content page; its constructor only loads the XAML-defined layout.
 */
using Microsoft.Maui.Controls;

namespace velvivan.Views.InitialQuiz {
    public partial class BalanceRelationshipResultPage : ContentPage {
        
        public BalanceRelationshipResultPage() {
            InitializeComponent();
        }
    }
}
