/*
 * Code-behind for a compiled XAML page with no logic of its own.
 */
using System.Runtime.CompilerServices;
using velvivan.ViewModels.Me;

namespace velvivan.Views.Me;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UnsubscribeFormPage : ContentPage
{
    public UnsubscribeFormPage()
    {
        // Builds the controls declared in this page's XAML.
        InitializeComponent();
    }
}
