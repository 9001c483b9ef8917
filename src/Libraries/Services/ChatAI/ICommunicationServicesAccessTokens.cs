/*
 * Creates an identity string and gets an access token; the identity argument may be omitted and
 * defaults to null.
 */
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.ChatAI
{
	public interface ICommunicationServicesAccessTokens
	{
		Task<string> CreateIdentity();
		Task<string> GetAccessToken(string currentIdentity = null);
	}
}
