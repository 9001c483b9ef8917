/*
 * Reads one user map by id with an optional reload, and invalidates the cache.
 */
using Prism.Mvvm;

namespace velvivan.Models.UserMaps
{
	public interface IUserMapSource
	{
		Task<UserMapsModel> Get(int userMapId, bool reload = false);
		void InvalidateCache();
	}
}
