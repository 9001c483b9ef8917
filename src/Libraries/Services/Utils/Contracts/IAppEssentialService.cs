/*
 * Opens a URL in a browser, starts an email from a subject, body and recipient, and hides the
 * keyboard.
 */
namespace velvivan.Libraries.Services.Utils.Contracts
{
    public interface IAppEssentialService
    {
        Task OpenBrowser(string url);
        Task OpenEmail(string subject, string body, string to);
        void HideKeyboard();
    }
}
