// Stand-in for Azure.Communication.Chat: threads, participants and messages as the app reads them.
namespace Azure.Communication.Chat;

public class ChatParticipant
{
    public ChatParticipant(CommunicationIdentifier identifier)
    {
        User = identifier;
    }

    public CommunicationIdentifier User { get; }
    public string DisplayName { get; set; }
}

public class ChatThreadProperties
{
    internal ChatThreadProperties(string id, string topic)
    {
        Id = id;
        Topic = topic;
    }

    public string Id { get; }
    public string Topic { get; }
}

public class CreateChatThreadResult
{
    internal CreateChatThreadResult(ChatThreadProperties chatThread)
    {
        ChatThread = chatThread;
    }

    public ChatThreadProperties ChatThread { get; }
}

public class SendChatMessageResult
{
    internal SendChatMessageResult(string id)
    {
        Id = id;
    }

    public string Id { get; }
}

/// <summary>
/// An enum here; the SDK's ChatMessageType is an extensible struct with more kinds, such as Html.
/// </summary>
public enum ChatMessageType
{
    Text,
    ParticipantAdded,
}

public class ChatMessageContent
{
    internal ChatMessageContent(string message)
    {
        Message = message;
    }

    /// <summary>
    /// Only Message here; the SDK also carries Participants for ParticipantAdded messages.
    /// </summary>
    public string Message { get; }
}

public class ChatMessage
{
    internal ChatMessage(string id, ChatMessageType type, ChatMessageContent content, CommunicationIdentifier sender,
        string senderDisplayName, DateTimeOffset createdOn)
    {
        Id = id;
        Type = type;
        Content = content;
        Sender = sender;
        SenderDisplayName = senderDisplayName;
        CreatedOn = createdOn;
    }

    public string Id { get; }
    public ChatMessageType Type { get; }
    public ChatMessageContent Content { get; }
    public CommunicationIdentifier Sender { get; }
    public string SenderDisplayName { get; }
    public DateTimeOffset CreatedOn { get; }
}
