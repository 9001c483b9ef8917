/*
 * Shares plain text, or a URI together with a title and text.
 */
namespace velvivan.Libraries.Services.Utils.Contracts
{
	public interface IShareService
	{
		Task RequestTextAsync(string text);
		Task RequestUriAsync(string uri, string title, string text);
	}
}
