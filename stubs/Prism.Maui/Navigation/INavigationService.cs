// Stand-in for Prism.Maui: Prism.Navigation contracts (navigation service, result, navigation-aware view models).
namespace Prism.Navigation;

/// <summary>
/// Prism declares a Uri overload here and gives this string form as an extension method; in this
/// stub the string form is the interface member itself.
/// </summary>
public interface INavigationService
{
    Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null);

    Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
}

public interface INavigationResult
{
    bool Success { get; }

    Exception Exception { get; }
}

public class NavigationResult : INavigationResult
{
    public NavigationResult(Exception exception = null) => Exception = exception;

    public bool Success => Exception == null;

    public Exception Exception { get; }
}

public interface INavigationAware
{
    void OnNavigatedTo(INavigationParameters parameters);

    void OnNavigatedFrom(INavigationParameters parameters);
}
