/*
 * Reads the initial quiz activities for a user map and posts an answer dictionary for it. Both
 * members are keyed by the user map id, not by an activity id.
 */
using Prism.Mvvm;

namespace velvivan.Models.UserActivity
{
	public interface IUserActivitiesSource
	{
		Task<IEnumerable<UserActivityModel>> GetInitialQuizActivityById(int userMapId, bool reload = false);
		Task<bool> PostInitialQuizByAnswer(int userMapId, Dictionary<string, object> answer);
		void InvalidateCache();
	}
}
