/*
 * Wraps platform helpers: opening a url in the system-preferred browser, composing an email to one
 * recipient, and closing the soft keyboard of the focused text field.
 */
using velvivan.Libraries.Services.Utils.Contracts;

namespace velvivan.Libraries.Services.Utils
{
    public class AppEssentialService : IAppEssentialService
    {
        public Task OpenBrowser(string url)
        {
            return Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        public Task OpenEmail(string subject, string body, string to)
        {
            return Email.Default.ComposeAsync(new EmailMessage
            {
                Subject = subject,
                Body = body,
                To = [to]
            });
        }

        /// <summary>
        /// Closes the soft keyboard of the text field that has the focus on the shown page, if any.
        /// </summary>
        public void HideKeyboard()
        {
            // Searches the whole visual tree of the first window's page; with no window or page,
            // input ends up null.
            var input = Application.Current?.Windows.FirstOrDefault()?.Page?.GetVisualTreeDescendants()
                .OfType<InputView>().FirstOrDefault(view => view.IsFocused);
            if (input == null) return;
            // The hide is not awaited, so the method returns at once and Unfocus then clears the
            // field's focus.
            _ = input.HideSoftInputAsync(CancellationToken.None);
            input.Unfocus();
        }
    }
}
