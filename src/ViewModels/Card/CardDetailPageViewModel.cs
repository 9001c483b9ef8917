/*
 * Shows one card passed in through navigation and reports it as seen when the user leaves. On the
 * first (New) navigation, LoadPage reads the card and optional display flags from the parameters
 * and fills the bound properties. A card without an Id sends the user straight back.
 * OnNavigatedFrom later hands CardInstanceGuid, set during loading, to the event source, so
 * leaving before a card has loaded reports nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.ApplicationModel;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Models.Events;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Card;

public class CardDetailPageViewModel : ViewModelBase
{
    private readonly IEventSources _eventSources;
    private CardModel? card;
    private bool isDetail;
    private bool isImageFit;
    private string? content;
    private string? title;

    public CardModel? Card
    {
        get => card;
        set
        {
            if (Equals(card, value)) return;
            card = value;
            OnPropertyChanged();
        }
    }

    public bool IsDetail
    {
        get => isDetail;
        set
        {
            if (isDetail == value) return;
            isDetail = value;
            OnPropertyChanged();
        }
    }
    
    public bool IsImageFit
    {
        get => isImageFit;
        set
        {
            if (isImageFit == value) return;
            isImageFit = value;
            OnPropertyChanged();
        }
    }
    
    public string? Content
    {
        get => content;
        set
        {
            if (string.Equals(content, value, StringComparison.Ordinal)) return;
            content = value;
            OnPropertyChanged();
        }
    }
    
    public string? Title
    {
        get => title;
        set
        {
            if (string.Equals(title, value, StringComparison.Ordinal)) return;
            title = value;
            OnPropertyChanged();
        }
    }

    public CardDetailPageViewModel(
        INavigationService navigationService, 
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IEventSources eventSources
        ) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _eventSources = eventSources;
    }
    
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    
    /// <summary>
    /// Only a fresh navigation loads the page, so coming back to it from a page above keeps the
    /// card already shown.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();

        if (mode == NavigationMode.New)
        {
            await RunSafe(LoadPage(parameters), false);
        }
    }
    
    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        MarkSeenAdviceEvent();
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("Object"))
        {
            Card = NavigationUtil.GetValueNavigation<CardModel?>("Object", parameters);
            CardInstanceGuid = Card?.Guid;
            Title = Card?.Type?.Title ?? "";
            // Prefers the plain-text form of the card body, then falls back to the raw content and
            // finally to an empty string.
            Content = Card?.PlainContent ?? Card?.Content ?? string.Empty;
        }

        // Only the presence of the key matters here; its value is never read.
        if (parameters.ContainsKey("Image"))
        {
            IsImageFit = true;
        }
        
        if (parameters.ContainsKey("Simple"))
        {
            IsDetail = parameters.GetValue<bool>("Simple");
            // Replaces the title set above, and leaves it null rather than empty when the card has
            // no type.
            Title = Card?.Type?.Title;
        }
        
        // Covers both a missing Object parameter and a card whose Id is null; in either case the
        // page is left without animation.
        if (Card?.Id == null)
        {
            LocalEnv.Instance.Log.Error($"Card.Id is null, parameters: '{parameters}'");
            await GoBack(false, true);
        }
    }

    private void MarkSeenAdviceEvent()
    {
        if (CardInstanceGuid == null) return;
        // Seen is queued on the main thread and not awaited, so navigation away continues while it
        // runs.
        MainThread.BeginInvokeOnMainThread(async () => await _eventSources.Seen(CardInstanceGuid));
    }
}
