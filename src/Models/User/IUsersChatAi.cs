/*
 * Reads or creates a chat user record by identity, the creation also taking a chat thread id, and
 * gets the identity record.
 */
using Azure.Communication.Chat;

namespace velvivan.Models.User
{
	public interface IUsersChatAi
	{
		Task<UserChatAiModel> Detail(string identity);

		Task<UserChatAiModel> Create(string identity, string chatThreadId);
		Task<UserChatAiModel> GetIdentity();
	}
}
