/*
 * Gets dialogs with an optional reload, updates one dialog by id from a field dictionary and
 * reports success, and invalidates the cache.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Dialogs
{
	public interface IRateDialogsSource
	{
		Task<IEnumerable<DialogModel>> Get(bool reload = false);
		Task<bool> Update(int dialogId, Dictionary<string, object> model);
		void InvalidateCache();
	}
}
