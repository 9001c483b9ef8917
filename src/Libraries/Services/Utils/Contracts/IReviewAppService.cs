/*
 * Shows a review dialog synchronously, or rates the app as an awaitable task.
 */
namespace velvivan.Libraries.Services.Utils.Contracts
{
    public interface IReviewAppService
    {
        void ShowReviewDialog();
        Task RateApp();
    }
}
