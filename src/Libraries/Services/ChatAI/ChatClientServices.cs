/*
 * Runs a chat between the current user and a bot participant named Noa. InitializeAndGetIdentity
 * must run first: it gets a user identity, then builds the ChatClient with a token from the
 * session, or a fresh one when the stored token is missing or close to expiry. CreateThread
 * resumes the thread stored for the identity or creates a new two-participant thread and records
 * its id. The thread client it returns is then used with SendMessage and GetMessages.
 */
using Azure;
using Azure.Communication;
using Azure.Communication.Chat;
using System.Runtime.CompilerServices;
using velvivan.Libraries.Session;
using velvivan.Models.User;

namespace velvivan.Libraries.Services.ChatAI
{
    public class ChatClientServices : IChatClient
    {
        private readonly ICommunicationServicesAccessTokens _communicationServicesAccessTokens;
        private readonly IUsersChatAi _usersChatAi;
        /// <summary>
        /// Set by InitializeAndGetIdentity and read by CreateChatClient and CreateParticipant, so
        /// those depend on that call having run.
        /// </summary>
        private CommunicationUserIdentifier _identity;
        private ChatClient _chatClient;
        public ChatClientServices(ICommunicationServicesAccessTokens
            communicationServicesAccessTokens, IUsersChatAi usersChatAi)
        {
            _communicationServicesAccessTokens = communicationServicesAccessTokens;
            _usersChatAi = usersChatAi;
        }

        private async Task CreateChatClient()
        {
            var currentToken = LocalEnv.Instance.CurrentSession.ChatUserToken;
            LocalEnv.Instance.Log.Info($"CreateChatClient chat identity: {_identity}");
            // A stored token is reused only if it exists and has at least five minutes left.
            // Otherwise the stored credentials are cleared, and GetAccessToken saves the new token
            // in the session.
            if (currentToken == null || CompareDateToRefreshToken(LocalEnv.Instance.CurrentSession.ChatExpiresOn))
            {
                LocalEnv.Instance.CurrentSession.UpdateChatCredentials(null, DateTimeOffset.UtcNow);
                currentToken = await _communicationServicesAccessTokens.GetAccessToken(_identity?.Id);
            }
            _chatClient = new ChatClient(new Uri("https://chat-service.example/"), new CommunicationTokenCredential(currentToken));
        }

        private static bool CompareDateToRefreshToken(DateTimeOffset expiresOn)
        {
            LocalEnv.Instance.Log.Info($"Comparing date to refresh token. Expires on: {expiresOn} - Current date: {DateTimeOffset.UtcNow}");
            var diff = expiresOn.LocalDateTime - DateTimeOffset.UtcNow;
            LocalEnv.Instance.Log.Info($"Time to refresh token: {diff.TotalMinutes}");
            // For example, a token that expires in 3 minutes gives 3 < 5 and is refreshed, while
            // one with 30 minutes left is kept.
            var timeToRefreshToken = diff.TotalMinutes < 5;
            LocalEnv.Instance.Log.Info($"Is time to refresh token: {timeToRefreshToken}");
            return timeToRefreshToken;
        }

        public async Task<string> InitializeAndGetIdentity()
        {
            string identity = await _communicationServicesAccessTokens.CreateIdentity();
            _identity = new CommunicationUserIdentifier(identity);
            await CreateChatClient();
            return identity;
        }

        private ChatParticipant CreateParticipant(string userName, bool isBot = false) =>
            new(isBot ? new CommunicationUserIdentifier("<CHAT_BOT_USER_ID>") : _identity)
            {
                DisplayName = userName
            };

        public async Task<List<ChatMessage>> GetMessages(ChatThreadClient chatThreadClient)
        {
            var messages = new List<ChatMessage>();
            // Every page of messages is read into the list, so the whole thread history is loaded
            // before the method returns.
            await foreach (var x in chatThreadClient.GetMessagesAsync())
            {
                messages.Add(x);
            }
            return messages;
        }

        public async Task<ChatThreadClient> CreateThread(string userName, string identity)
        {
            try
            {
                // Returns null when InitializeAndGetIdentity has not yet built the client.
                if(_chatClient == null) { return null; }

                // If a thread id is already stored for this identity, that conversation is resumed
                // instead of a new thread being created.
                var chatThreadId = (await _usersChatAi.Detail(identity))?.ChatThreadId;

                if (chatThreadId != null)
                {
                    return _chatClient.GetChatThreadClient(chatThreadId);
                }

                CreateChatThreadResult createChatThreadResult = await _chatClient.CreateChatThreadAsync("¡Hello Noa!", new[] { CreateParticipant(userName), CreateParticipant("Noa", true) });
                chatThreadId = createChatThreadResult.ChatThread.Id;
                // Storing the new id against the identity sends later calls down the resume branch
                // above.
                await _usersChatAi.Create(identity, chatThreadId);

                return _chatClient.GetChatThreadClient(chatThreadId);
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error($"An error occurred while creating a chat thread. Error: {ex}");
                // Any failure gives null, which callers must check before sending or reading
                // messages.
                return null;
            }
        }

        public async Task<bool> SendMessage(ChatThreadClient chatThreadClient, string message)
        {
            try
            {
                SendChatMessageResult sendChatMessageResult = await chatThreadClient.SendMessageAsync(message);
                LocalEnv.Instance.Log.Info($"Message sent: " + sendChatMessageResult.Id);
                return true;
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error($"An error occurred while sending a message. Error: {ex}");
                return false;
            }
        }
    }
}
