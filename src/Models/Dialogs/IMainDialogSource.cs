/*
 * Lists main dialogs, filters them by a page name string, and invalidates cached data.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Dialogs
{
	public interface IMainDialogSource
	{
		Task<IEnumerable<MainDialogModel>> Gets();
		Task<IEnumerable<MainDialogModel>> Filter(string page);
		void InvalidateCache();
	}
}
