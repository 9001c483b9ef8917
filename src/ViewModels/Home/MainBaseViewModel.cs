/*
 * Base view model for home pages that show a "next steps" card. The card type and its visibility
 * are both derived from the user's couple and premium state. The card's command sends the user to
 * the page that matches the current card type. Derived classes call LoadStepsUserCard after
 * loading a user, and can call NextStepsCardNavigated directly, optionally passing a card for the
 * promo case.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Home;

public class MainBaseViewModel : ViewModelBase
{
    /// <summary>
    /// Holds a StepsCardTypeEnum name as a string; NextStepsCardNavigated matches against these
    /// names.
    /// </summary>
    public string CurrentStepsCard
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsStepsCardVisible
    {
        get;
        set 
        { 
            if (field == value) return; 
            field = value; 
            OnPropertyChanged(); 
        } 
    }
    
    public DelegateCommand NextStepsCardCommand
    {
        get;
        set 
        { 
            if (Equals(field, value)) return; 
            field = value; 
            OnPropertyChanged(); 
        }
    }

    public MainBaseViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, 
        IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        NextStepsCardCommand = new DelegateCommand(async void() => await NextStepsCardAction());
    }
    
    protected void LoadStepsUserCard(UserModel? user)
    {
        CurrentStepsCard = CurrentNextStepsCard(user);
        IsStepsCardVisible = IsNextStepsCardVisible(user);
    }
    
    private static string CurrentNextStepsCard(UserModel? user)
    {
        // With no user, the card invites a partner. A couple that is dating gets GoStable, any
        // other couple gets GoPro, and a single user gets InvitePartner.
        if (user is null) return StepsCardTypeEnum.InvitePartner.ToString();
        
        var stepsCardType = user.IsCouple
            ? user.IsCoupleDating ? StepsCardTypeEnum.GoStable : StepsCardTypeEnum.GoPro
            : StepsCardTypeEnum.InvitePartner;

        return stepsCardType.ToString();
    }
    
    private async Task NextStepsCardAction()
    {
        // Does nothing if no card has been set yet, which happens when LoadStepsUserCard has not
        // run.
        if (CurrentStepsCard is null) return;
        await NextStepsCardNavigated(CurrentStepsCard);
    }

    protected async Task NextStepsCardNavigated(string stepsCard, CardModel? card = null)
    {
        switch (stepsCard)
        {
            case nameof(StepsCardTypeEnum.GoPro):
                await NavigationService.NavigateAsync(nameof(PageNamesEnum.SubscriptionPackPage));
                break;
            case nameof(StepsCardTypeEnum.GoStable):
                await NavigationService.NavigateAsync(nameof(PageNamesEnum.PassStablePage));
                break;
            case nameof(StepsCardTypeEnum.InvitePartner):
                await NavigationService.NavigateAsync(nameof(PageNamesEnum.LinkPartnerPage));
                break;
            // GoPromo is never produced by CurrentNextStepsCard, so it is reached only when a
            // derived class passes it. Unknown names fall through without navigating.
            case nameof(StepsCardTypeEnum.GoPromo):
                var np = new NavigationParameters { { "PromoPage", true } };
                if(card != null) np.Add("CardObject", card);
                await NavigationService.NavigateAsync(nameof(PageNamesEnum.SubscriptionPackPage), np);
                break;
        }
    }
    
    /// <summary>
    /// Hidden without a user. A premium couple sees the card only while dating; for example, a
    /// premium couple in another state gets GoPro but the card stays hidden. Everyone else sees it.
    /// </summary>
    private static bool IsNextStepsCardVisible(UserModel? user)
    {
        switch (user)
        {
            case null:
                return false;
            case { IsCouple: true, IsPremium: true }:
                return user.CoupleDetail?.CoupleState == CoupleStateEnum.Dating;
            default:
                return true;
        }
    }
}
