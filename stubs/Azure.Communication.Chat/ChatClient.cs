// Stand-in for Azure.Communication.Chat: the client of one user (the holder of the token) that creates threads and
// opens them, against the in-process chat service.
namespace Azure.Communication.Chat;

public class ChatClient
{
    private readonly CommunicationTokenCredential _credential;

    public ChatClient(Uri endpoint, CommunicationTokenCredential communicationTokenCredential)
    {
        _credential = communicationTokenCredential;
    }

    /// <summary>The creator joins the thread beside the participants given.</summary>
    public Task<Response<CreateChatThreadResult>> CreateChatThreadAsync(string topic, IEnumerable<ChatParticipant> participants,
        string idempotencyToken = null, CancellationToken cancellationToken = default)
    {
        var creator = CommunicationService.Authenticate(_credential);
        var thread = ChatService.CreateThread(topic, creator, participants);
        return Task.FromResult(StandInResponse.FromValue(new CreateChatThreadResult(thread), 201));
    }

    public ChatThreadClient GetChatThreadClient(string threadId) => new(threadId, _credential);
}
