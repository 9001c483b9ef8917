/*
 * Lists walkthrough items, marks one read for a given user id, and invalidates the cache.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Walkthrough
{
	public interface IWalkthroughSource
	{
		Task<IEnumerable<WalkthroughModel>> Get(bool reload = false);
		Task<bool> MarkRead(int id, int userId);
		void InvalidateCache();
	}
}
