using velvivan.Libraries.Services.Utils.Contracts;

namespace velvivan.Libraries.Services.Utils
{
    /// <summary>
    /// Both ways lead to the app's page in the store, where the user leaves the review.
    /// </summary>
    public class ReviewAppService : IReviewAppService
    {
        public void ShowReviewDialog()
        {
            _ = RateApp();
        }

        public Task RateApp()
        {
            return Browser.Default.OpenAsync($"https://play.google.com/store/apps/details?id={AppInfo.Current.PackageName}",
                BrowserLaunchMode.External);
        }
    }
}
