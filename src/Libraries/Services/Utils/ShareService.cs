/*
 * Opens the platform share sheet with plain text, or with a link and its title and text, and
 * returns the share request's task for callers to await.
 */
using velvivan.Libraries.Services.Utils.Contracts;

namespace velvivan.Libraries.Services.Utils
{
    public class ShareService : IShareService
    {
        public Task RequestTextAsync(string text)
        {
            return Share.Default.RequestAsync(new ShareTextRequest { Text = text });
        }

        public Task RequestUriAsync(string uri, string title, string text)
        {
            return Share.Default.RequestAsync(new ShareTextRequest
            {
                Uri = uri,
                Title = title,
                Text = text
            });
        }
    }
}
