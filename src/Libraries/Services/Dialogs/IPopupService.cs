/*
 * Shows a popup and awaits its result as an object, and shows or hides a loading indicator.
 */
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;

namespace velvivan.Libraries.Services.Dialogs;

public interface IPopupService
{
	void HideLoading();

	void Loading();

	Task<object> Show(Popup popup);
}
