namespace velvivan.Views.Chat.Templates;

/// <summary>
/// Chat bubble of a message received from the bot, on the left; its BindingContext is the ChatMessage.
/// </summary>
public partial class ReceiverMessageTemplate : ContentView
{
    public ReceiverMessageTemplate()
    {
        InitializeComponent();
    }
}
