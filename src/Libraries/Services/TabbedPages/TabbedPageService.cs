namespace velvivan.Libraries.Services.TabbedPages
{
	/// <summary>
	/// Selects a tab of the main tabbed page (Home, Journey, Discover, Us, Me), wherever it sits in
	/// the window's navigation stack.
	/// </summary>
	public class TabbedPageService : ITabbedPageService
	{
		public void ChangeTab(int index)
		{
			var page = Application.Current?.Windows.FirstOrDefault()?.Page;
			var tabbedPage = page as TabbedPage ?? page?.Navigation.NavigationStack.OfType<TabbedPage>().LastOrDefault();
			if (tabbedPage == null) return;
			tabbedPage.CurrentPage = tabbedPage.Children[index];
		}
	}
}
