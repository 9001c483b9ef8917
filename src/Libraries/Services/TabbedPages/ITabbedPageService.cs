/*
 * Switches the selected tab by its index.
 */
namespace velvivan.Libraries.Services.TabbedPages
{
	public interface ITabbedPageService
	{
		void ChangeTab(int index);
	}
}
