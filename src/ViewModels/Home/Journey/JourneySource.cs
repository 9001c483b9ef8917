/*
 * Decides how journey categories ("maps") and the balance-relationship quiz behave for a user: it
 * locks and orders categories from the quiz stats and premium status, shows premium and
 * information popups, routes to the quiz, results, partner-linking or stable-couple pages, and
 * sends reminder notifications to the partner. Stats come from GetBalanceRelationship and are
 * passed back by the caller into CalculateStatusJourney and GoToBalanceRelationship. Popup,
 * navigation and view-model objects are supplied on each call; the class keeps only its two
 * sources.
 */
using Microsoft.AppCenter.Crashes;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.Notification;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Models.UserMaps;
using velvivan.Views.Dialogs;
using velvivan.Views.InitialQuiz;
using velvivan.Views.LinkPartner;
using velvivan.Libraries.i18n;

namespace velvivan.ViewModels.Home.Journey;

public class JourneySource : IJourneySource
{
    private readonly IInitialQuizStatsSource _initialQuizStats;
    private readonly INotificationSource _notificationSource;

    public JourneySource(IInitialQuizStatsSource initialQuizStats, INotificationSource notificationSource)
    {
        _initialQuizStats = initialQuizStats;
        _notificationSource = notificationSource;
    }

    public IEnumerable<CategoryModel> CalculateStatusJourney(IEnumerable<CategoryModel> categories ,InitialQuizStatsModel balanceRelationship, UserModel user)
    {
        // With any argument null the input comes back as it was, unsorted and possibly null.
        if (categories == null || balanceRelationship == null || user == null)
        {
            return categories;
        }
        
        var categoriesList = categories.ToList();
        
        // Categories are locked only when the quiz is no longer available and both couple result
        // collections exist.
        if (!balanceRelationship.IqAvailable && balanceRelationship.CoupleQuizzes != null && balanceRelationship.CoupleQuizzesFormatted != null)
        {
            if (user.IsPremium)
            {
                return categoriesList;
            }

            // With no couple detail or no category to reinforce, this is null and every category
            // ends up blocked.
            var reinforceId = user.CoupleDetail?.CategoryToReinforce;
            
            // Mutates the caller's CategoryModel instances. Example: ids 1, 2, 3 with reinforce id
            // 2 leaves only 2 available, and the ordering below yields 2, 1, 3.
            foreach (var category in categoriesList)
            {
                category.Available = category.Id == reinforceId;
                category.PremiumBlocked = !category.Available;
            }

            return categoriesList.OrderBy(x => !x.Available);
        }
        
        // OrderBy is a stable sort, so available categories move to the front and each group keeps
        // its original relative order.
        return categoriesList.OrderBy(x => !x.Available);
    }

    public async Task<bool> CheckPremiumBlockedCategory(IPopupService popupService, CategoryModel category)
    {
        try
        {
            // Unblocked categories return false with no popup; true means the user chose the
            // free-trial action.
            if (!category.PremiumBlocked)
            {
                return false;
            }
            
            var model = new PopupParameters
            {
                Title = Translate.Text("BecomeProMaps"),
                Message = Translate.Text("BecomeProMapsText"),
                ButtonText = Translate.Text("StartYourFreeTrial"),
                CenterContent = true
            };
            
            // A dismissed popup or any result that isn't a PopupResults with Action set gives
            // false.
            return await popupService.Show(new InformationPopup(model)) is PopupResults response && response.Action;

        }
        catch (Exception e)
        {
            // Errors are reported to App Center and treated as the user taking no action.
            Crashes.TrackError(e);
            return false;
        }
    }

    public async Task<InitialQuizStatsModel> GetBalanceRelationship(bool reload = false)
    {
        return await _initialQuizStats.Get(reload);
    }

    public async Task<bool> GoToBalanceRelationship(ViewModelBase viewModelBase, IPopupService popupService, 
        INavigationService navigationService,InitialQuizStatsModel balanceRelationship , UserModel user)
    {
        try
        {
            // True is returned only after navigating to the stable-couple page or the quiz page;
            // the other routes return false even when they navigate.
            if (user == null || balanceRelationship == null)
            {
                return false;
            }

            // The dating state is checked before partner linking, so it wins even for users
            // without a linked partner.
            if (user.CoupleDetail?.CoupleState == CoupleStateEnum.Dating)
            {
                await navigationService.NavigateAsync(nameof(PassStablePage));
                return true;
            }

            if (!user.IsCouple || user.CoupleInfo == null)
            {
                await navigationService.NavigateAsync(nameof(LinkPartnerPage));
                return false;
            }

            var available = balanceRelationship.IqAvailable;
            // Completed means the couple's quiz results exist, whatever their content.
            var completed = balanceRelationship.CoupleQuizzes != null;
            
            //Nuevo Quiz
            if (available && !completed)
            {
                var result = await popupService.Show(new BalanceRelationshipInstructionsDialog(
                    balanceRelationship.TotalQuestions));
                
                // A null dialog result means it was dismissed, so the quiz is not opened.
                if (result == null) return false;
                
                await navigationService.NavigateAsync(nameof(BalanceRelationshipQuizPage));
                return true;
            }
            
            //Enviar recordatorio de resultados para continuar navegando mapas
            if (!available && !completed)
            {
                if (!user.IsCouple || user.CoupleInfo == null)
                {
                    await navigationService.NavigateAsync(nameof(LinkPartnerPage));
                    return false;
                }
                
                // A failed send returns false without the success snackbar.
                if (!await _notificationSource.SendNotificationAsync(new NotificationModel
                    {
                        Code = "006B",
                        UserIdToSendNotification = user.CoupleInfo.Id,
                        Color = "#FFFFFF"
                    })) return false;
                
                viewModelBase.DisplaySnackBar(Translate.Text("ReminderHasBeenSuccessfullySent"));
                
                return false;
            }

            //Ir a Resultados
            if (!available && completed)
            {
                await NavigateToBalanceRelationshipResult(navigationService, balanceRelationship);
                return false;
            }
            
            // Reached when the quiz is both available and completed; nothing is shown or opened.
            return false;
        }
        catch (Exception)
        {
            // Any exception ends the flow silently with false.
            return false;
        }
    }

    public async Task JourneyInformation(IPopupService popService)
    {
        var model = new PopupParameters
        {
            Title = Translate.Text("WhatAreMaps"),
            Message = Translate.Text("WhatAreMapsDetail").Replace(@"\n",Environment.NewLine)
        };
            
        await popService.Show(new InformationPopup(model));
    }

    public async Task<bool> NotifyMapUserLocked(ViewModelBase view, UserModel user, UserMapsModel userMap, CategoryModel category)
    {
        // Returns true only when the send succeeds and the snackbar is shown; userMap and category
        // are dereferenced and must not be null.
        if (!await _notificationSource.SendNotificationAsync(new NotificationModel
        {
            Code = "010B",
            UserIdToSendNotification = user.CoupleInfo?.Id ?? 0,
            InstanceId = userMap.CoupleUsermapId,
            Color = category.PrimaryColor,
            UserMap = userMap.CoupleUsermapId
        })) return false;
        
        view.DisplaySnackBar(Translate.Text("ReminderHasBeenSuccessfullySent"));
        
        return true;
    }

    public async Task NavigateToBalanceRelationshipResult(INavigationService navigationService, InitialQuizStatsModel balanceRelationship)
    {
        // The stats object is passed under the "Object" key for the results page to read.
        await navigationService.NavigateAsync(nameof(BalanceRelationshipResultPage),
            new NavigationParameters{{"Object",balanceRelationship}});
    }
}
