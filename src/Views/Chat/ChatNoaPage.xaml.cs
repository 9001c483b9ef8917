/*
 * Chat page whose constructor builds the XAML-declared UI via InitializeComponent.
 */
using velvivan.ViewModels.Chat;
using velvivan.Views.Templates;

namespace velvivan.Views.Chat;

public partial class ChatNoaPage : ContentPage
{
    public ChatNoaPage()
    {
        // Named XAML elements are unset until this generated call runs.
        InitializeComponent();
    }
}
