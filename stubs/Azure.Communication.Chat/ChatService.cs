// Stand-in for the Azure Communication Services chat service: the threads, their participants and their messages,
// so that every client of a thread sees what the others sent, kept in the service's record (see ServiceRecord).
// The assistant's stand-in: the participants a thread's creator adds answer each message the creator sends, at once,
// with "Stand-in answer to: " and the message. That answer is no assistant's: nothing reads or understands the message.
namespace Azure.Communication.Chat;

internal static class ChatService
{
    // Message ids grow with time and keep their number of digits, so their order is the order of sending.
    private static long _lastMessageId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    private class Threads
    {
        public Dictionary<string, ChatThread> All { get; set; } = new();
    }

    private class ChatThread
    {
        public string Creator { get; set; }
        public Dictionary<string, string> Participants { get; set; } = new();
        public List<Message> Messages { get; set; } = new();
    }

    private record Message(string Id, ChatMessageType Type, string Content, string Sender, DateTimeOffset CreatedOn);

    internal static ChatThreadProperties CreateThread(string topic, string creator, IEnumerable<ChatParticipant> participants)
    {
        var thread = new ChatThread { Creator = creator };
        thread.Participants[creator] = null;
        foreach (var participant in participants)
        {
            thread.Participants[((CommunicationUserIdentifier)participant.User).Id] = participant.DisplayName;
        }
        var properties = new ChatThreadProperties("19:" + Guid.NewGuid().ToString("N") + "@thread.v2", topic);
        return ServiceRecord.Use((Threads threads) =>
        {
            threads.All[properties.Id] = thread;
            AddMessage(thread, ChatMessageType.ParticipantAdded, creator, null);
            return properties;
        });
    }

    internal static IReadOnlyList<ChatMessage> GetMessages(string threadId, string user) => ServiceRecord.Use((Threads threads) =>
    {
        var thread = Find(threads, threadId, user);
        return thread.Messages.Select(m => new ChatMessage(m.Id, m.Type, new ChatMessageContent(m.Content),
            new CommunicationUserIdentifier(m.Sender), thread.Participants[m.Sender], m.CreatedOn)).ToList();
    });

    internal static string SendMessage(string threadId, string user, string content) => ServiceRecord.Use((Threads threads) =>
    {
        var thread = Find(threads, threadId, user);
        var id = AddMessage(thread, ChatMessageType.Text, user, content);
        if (user == thread.Creator)
        {
            foreach (var assistant in thread.Participants.Keys.Where(p => p != user))
            {
                AddMessage(thread, ChatMessageType.Text, assistant, "Stand-in answer to: " + content);
            }
        }
        return id;
    });

    private static ChatThread Find(Threads threads, string threadId, string user)
    {
        if (!threads.All.TryGetValue(threadId, out var thread))
        {
            throw new RequestFailedException(404, $"Thread {threadId} not found.");
        }
        if (!thread.Participants.ContainsKey(user))
        {
            throw new RequestFailedException(403, $"{user} is not a participant of thread {threadId}.");
        }
        return thread;
    }

    private static string AddMessage(ChatThread thread, ChatMessageType type, string sender, string content)
    {
        var id = (++_lastMessageId).ToString();
        thread.Messages.Add(new Message(id, type, content, sender, DateTimeOffset.UtcNow));
        return id;
    }
}
