/*
 * Lists daily couple activities, and marks one as read by activity id with extra fields.
 */
using Prism.Mvvm;

namespace velvivan.Models.UserActivity
{
	public interface IDailyCoupleActivitySource
	{
		Task<IEnumerable<DailyCoupleUserActivityModel>> Get();
		Task<bool> MarkAsRead(int userActivityId, Dictionary<string, object> model);
		void InvalidateCache();
	}
}
