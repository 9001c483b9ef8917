// Stand-in for Azure.Communication.Chat: one user's view of one thread: the messages sent to it, in order, and sending.
namespace Azure.Communication.Chat;

public class ChatThreadClient
{
    private readonly CommunicationTokenCredential _credential;

    internal ChatThreadClient(string threadId, CommunicationTokenCredential credential)
    {
        Id = threadId;
        _credential = credential;
    }

    public string Id { get; }

    public AsyncPageable<ChatMessage> GetMessagesAsync(CancellationToken cancellationToken = default)
    {
        // Fetches at call time, so a bad token throws here; the SDK's pageable requests only when
        // enumerated.
        var messages = ChatService.GetMessages(Id, CommunicationService.Authenticate(_credential));
        return AsyncPageable<ChatMessage>.FromPages([Page<ChatMessage>.FromValues(messages, null, StandInResponse.Create())]);
    }

    public Task<Response<SendChatMessageResult>> SendMessageAsync(string content, CancellationToken cancellationToken = default)
    {
        var id = ChatService.SendMessage(Id, CommunicationService.Authenticate(_credential), content);
        return Task.FromResult(StandInResponse.FromValue(new SendChatMessageResult(id), 201));
    }
}
