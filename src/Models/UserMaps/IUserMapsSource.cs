/*
 * Lists the user maps for a category id, with an optional reload.
 */
using Prism.Mvvm;

namespace velvivan.Models.UserMaps
{
	public interface IUserMapsSource
	{
		Task<IEnumerable<UserMapsModel>> Get(int categoryId, bool reload = false);
		void InvalidateCache();
	}
}
