using Azure.Communication;
using Azure.Communication.Chat;

namespace velvivan.Views.Chat.Templates;

/// <summary>
/// Picks the bubble of a chat message: messages sent by the bot identity are received
/// (ReceiverMessageTemplate), every other message is the user's own (SenderMessageTemplate).
/// </summary>
public class MessageDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// The identity the bot joins the chat threads with (see ChatClientServices).
    /// </summary>
    private const string ChatBotUserId = "<CHAT_BOT_USER_ID>";

    public DataTemplate SenderMessageTemplate { get; set; }

    public DataTemplate ReceiverMessageTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
        ((ChatMessage)item).Sender is CommunicationUserIdentifier { Id: ChatBotUserId }
            ? ReceiverMessageTemplate
            : SenderMessageTemplate;
}
