/*
 * Chat contract over Azure Communication Chat. It gets an identity string and creates a thread for
 * a user name and that identity. It then reads or sends messages through the ChatThreadClient that
 * CreateThread returns.
 */
using Azure.Communication.Chat;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.ChatAI
{
	public interface IChatClient
	{
		Task<string> InitializeAndGetIdentity();

		Task<List<ChatMessage>> GetMessages(ChatThreadClient chatThreadClient);

		Task<ChatThreadClient> CreateThread(string userName, string identity);

		Task<bool> SendMessage(ChatThreadClient chatThreadClient, string message);
	}
}
