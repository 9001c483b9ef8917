/*
 * Declares what a journey view model calls to turn categories, initial quiz stats and a user into
 * a category sequence, fetch those stats, and run popups or navigation through services the caller
 * passes in on each call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Categories;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Models.UserMaps;
using Prism.Navigation;

namespace velvivan.ViewModels.Home.Journey;

public interface IJourneySource
{
    /// <summary>
    /// The stats parameter has the type GetBalanceRelationship returns, so that result can be
    /// passed straight in.
    /// </summary>
    IEnumerable<CategoryModel> CalculateStatusJourney(IEnumerable<CategoryModel> categories,
        InitialQuizStatsModel balanceRelationship, UserModel user);

    Task<bool> CheckPremiumBlockedCategory(IPopupService popupService, CategoryModel category);
    /// <summary>
    /// Callers that omit reload pass false.
    /// </summary>
    Task<InitialQuizStatsModel> GetBalanceRelationship(bool reload = false);
    Task<bool> GoToBalanceRelationship(ViewModelBase viewModelBase, IPopupService popService,
        INavigationService navigationService, InitialQuizStatsModel balanceRelationship, UserModel user);
    Task JourneyInformation(IPopupService popService);
    Task<bool> NotifyMapUserLocked(ViewModelBase view, UserModel user, UserMapsModel userMap, CategoryModel category);
}
