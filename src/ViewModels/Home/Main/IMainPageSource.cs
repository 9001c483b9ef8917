/*
 * Declares helpers for a main page view model: color and gender lists, a snackbar driven by
 * navigation parameters, dialogs chosen by page type or identifier for a user, photo selection
 * through a popup, and navigation for a chosen dating card.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models;
using velvivan.Models.Cards;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using Prism.Navigation;

namespace velvivan.ViewModels.Home.Main;

public interface IMainPageSource
{
    IEnumerable<string> GetColors();
    IEnumerable<GenericModel> GetGenders();
    void DisplaySnackbarByNavigationsParameters(ViewModelBase view, INavigationParameters parameters);
    Task GetMainDialogsAndDisplayByPage(IPopupService popupService, string pageTypeModel, UserModel user);
    /// <summary>
    /// Unlike GetMainDialogsAndDisplayByPage, this returns the DialogModel to the caller.
    /// </summary>
    Task<DialogModel> GetMainDialogsAndDisplayByPageIdentifier(IPopupService popupService, string pageIdentifier, UserModel user);
    Task<string> SelectedPhoto(IPopupService popupService);
    Task SelectedDatingCard(INavigationService navigationService, CardModel card);
}
