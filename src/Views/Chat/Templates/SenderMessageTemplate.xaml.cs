namespace velvivan.Views.Chat.Templates;

/// <summary>
/// Chat bubble of a message the user sent, on the right; its BindingContext is the ChatMessage.
/// </summary>
public partial class SenderMessageTemplate : ContentView
{
    public SenderMessageTemplate()
    {
        InitializeComponent();
    }
}
