// Stand-in for Prism.Maui: Prism.AppModel.IPageLifecycleAware, called when the view model's page appears and disappears.
namespace Prism.AppModel;

public interface IPageLifecycleAware
{
    void OnAppearing();

    void OnDisappearing();
}
