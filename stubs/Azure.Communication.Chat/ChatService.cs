// Stand-in for the Azure Communication Services chat service: the process-wide threads, their participants and
// their messages, so that every client of a thread sees what the others sent.
namespace Azure.Communication.Chat;

internal static class ChatService
{
    private static readonly Dictionary<string, ChatThread> Threads = new();
    // Message ids grow with time and keep their number of digits, so their order is the order of sending.
    private static long _lastMessageId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    private class ChatThread
    {
        public ChatThreadProperties Properties;
        public Dictionary<string, string> Participants = new();
        public List<ChatMessage> Messages = new();
    }

    internal static ChatThreadProperties CreateThread(string topic, string creator, IEnumerable<ChatParticipant> participants)
    {
        var thread = new ChatThread { Properties = new ChatThreadProperties("19:" + Guid.NewGuid().ToString("N") + "@thread.v2", topic) };
        thread.Participants[creator] = null;
        foreach (var participant in participants)
        {
            thread.Participants[((CommunicationUserIdentifier)participant.User).Id] = participant.DisplayName;
        }
        lock (Threads)
        {
            Threads[thread.Properties.Id] = thread;
            AddMessage(thread, ChatMessageType.ParticipantAdded, creator, null);
        }
        return thread.Properties;
    }

    internal static IReadOnlyList<ChatMessage> GetMessages(string threadId, string user)
    {
        lock (Threads)
        {
            return Find(threadId, user).Messages.ToList();
        }
    }

    internal static ChatMessage SendMessage(string threadId, string user, string content)
    {
        lock (Threads)
        {
            return AddMessage(Find(threadId, user), ChatMessageType.Text, user, content);
        }
    }

    private static ChatThread Find(string threadId, string user)
    {
        if (!Threads.TryGetValue(threadId, out var thread))
        {
            throw new RequestFailedException(404, $"Thread {threadId} not found.");
        }
        if (!thread.Participants.ContainsKey(user))
        {
            throw new RequestFailedException(403, $"{user} is not a participant of thread {threadId}.");
        }
        return thread;
    }

    private static ChatMessage AddMessage(ChatThread thread, ChatMessageType type, string sender, string content)
    {
        var message = new ChatMessage((++_lastMessageId).ToString(), type, new ChatMessageContent(content),
            new CommunicationUserIdentifier(sender), thread.Participants[sender], DateTimeOffset.UtcNow);
        thread.Messages.Add(message);
        return message;
    }
}
