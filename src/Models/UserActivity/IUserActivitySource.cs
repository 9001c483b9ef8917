/*
 * Reads a user activity by id, optionally for a given user, and updates it from an answer
 * dictionary. It also gets a truth-or-dare activity using both ids and likes an activity.
 * InvalidateCache comes in two forms: one with no arguments and one for a single activity id.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Mvvm;
using velvivan.Constants.Enums;
using velvivan.Models.User;

namespace velvivan.Models.UserActivity
{
	public interface IUserActivitySource
	{
		Task<UserActivityModel> Get(int id, bool reload = false);
		Task<UserActivityModel> Get(int id, UserModel user, bool reload = false);
		Task<bool> Update(int userActivityId, Dictionary<string, object> answer);
		Task<UserActivityModel> GetTruthOrDareActivity(int truthOrDareId, int userActivityId);
		Task<bool> Like(int id);
		void InvalidateCache();
		void InvalidateCache(int userActivityId);
	}
}
