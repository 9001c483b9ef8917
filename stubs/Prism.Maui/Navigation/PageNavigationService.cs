// Stand-in for Prism.Maui: the navigation service each view model gets; resolves URI segments by registered name.
using Microsoft.Extensions.DependencyInjection;
using Prism.AppModel;
using Prism.Ioc;

namespace Prism.Navigation;

/// <summary>
/// Navigation from one page (none for the window's first navigation). "/A/B" or a page outside any
/// NavigationPage replaces the window's page; otherwise pages are pushed onto the NavigationPage that
/// holds this page. A "NavigationPage" segment wraps the next page in a new NavigationPage when it
/// starts a new root and is skipped when pushing.
/// </summary>
internal class PageNavigationService : INavigationService
{
    private readonly IServiceProvider _services;
    private readonly ContainerRegistry _registry;
    private readonly Window _window;
    private readonly Page _page;

    public PageNavigationService(IServiceProvider services, ContainerRegistry registry, Window window, Page page)
    {
        _services = services;
        _registry = registry;
        _window = window;
        _page = page;
    }

    public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null)
    {
        try
        {
            var segments = new Queue<string>(name.Split('/', StringSplitOptions.RemoveEmptyEntries).Where(s => s != "."));
            var navigationPage = name.StartsWith('/') ? null : NavigationPageOf(_page);
            var created = new List<Page>();

            // All pages are built before any view model hears of the navigation, so a name that isn't
            // registered fails it without side effects.
            Page root = null;
            if (navigationPage == null)
            {
                var first = segments.Dequeue();
                root = first == nameof(NavigationPage)
                    ? navigationPage = new NavigationPage(Create(segments.Dequeue(), created))
                    : Create(first, created);
            }
            var pushed = segments.Where(s => s != nameof(NavigationPage)).Select(s => Create(s, created)).ToList();

            // One parameters object goes to the page left and the pages reached, so what OnNavigatedFrom adds is handed on.
            var shared = new NavigationParameters(parameters, NavigationMode.New);
            Notify(root == null ? navigationPage.CurrentPage : _window.Page, shared, from: true);
            if (root != null) _window.Page = root;
            foreach (var page in pushed)
                await navigationPage.PushAsync(page);

            foreach (var page in created)
                Notify(page, shared, from: false);
            return new NavigationResult();
        }
        catch (Exception e)
        {
            return new NavigationResult(e);
        }
    }

    public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
    {
        try
        {
            var navigationPage = NavigationPageOf(_page);
            if (navigationPage == null || navigationPage.Navigation.NavigationStack.Count < 2)
                throw new InvalidOperationException("There is no page to go back to.");

            var shared = new NavigationParameters(parameters, NavigationMode.Back);
            Notify(navigationPage.CurrentPage, shared, from: true);
            await navigationPage.PopAsync();
            Notify(navigationPage.CurrentPage, shared, from: false);
            return new NavigationResult();
        }
        catch (Exception e)
        {
            return new NavigationResult(e);
        }
    }

    private Page Create(string name, List<Page> created)
    {
        var (pageType, viewModelType) = _registry.Pages[name];
        var page = (Page)ActivatorUtilities.CreateInstance(_services, pageType);
        Wire(page, viewModelType);
        // Tabs declared in the TabbedPage's XAML get their view models from the same registrations.
        if (page is TabbedPage tabbed)
            foreach (var child in tabbed.Children)
                Wire(child, _registry.Pages.Values.FirstOrDefault(p => p.Page == child.GetType()).ViewModel);
        created.Add(page);
        return page;
    }

    private void Wire(Page page, Type viewModelType)
    {
        if (viewModelType == null) return;
        var viewModel = ActivatorUtilities.CreateInstance(_services, viewModelType,
            new PageNavigationService(_services, _registry, _window, page));
        if (viewModel is IPageLifecycleAware aware)
        {
            page.Appearing += (_, _) => aware.OnAppearing();
            page.Disappearing += (_, _) => aware.OnDisappearing();
        }
        page.BindingContext = viewModel;
    }

    /// <summary>Calls the view models of the page and of the pages it shows (a NavigationPage's or TabbedPage's current page).</summary>
    private static void Notify(Page page, NavigationParameters parameters, bool from)
    {
        for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
        {
            if (page is NavigationPage || page.BindingContext is not INavigationAware aware) continue;
            if (from) aware.OnNavigatedFrom(parameters);
            else aware.OnNavigatedTo(parameters);
        }
    }

    private static NavigationPage NavigationPageOf(Element element)
    {
        for (; element != null; element = element.Parent)
            if (element is NavigationPage navigationPage) return navigationPage;
        return null;
    }
}
