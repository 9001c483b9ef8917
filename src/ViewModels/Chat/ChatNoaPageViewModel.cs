/*
 * Runs a chat thread through Azure Communication chat and keeps the visible message list up to
 * date by polling. On the first navigation, LoadPage obtains an identity, creates a thread named
 * after the user and loads its messages. While the page is visible, a DeviceTimer calls
 * LoadMessages, and every pass of LoadMessages ends by restarting that timer. An empty thread is
 * seeded with a translated introduction that is sent the same way as a typed message. All these
 * steps share the Client property, which stays null until thread creation succeeds.
 */
using System.Runtime.CompilerServices;
using Azure.Communication.Chat;
using Microsoft.Maui.ApplicationModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.ChatAI;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;

namespace velvivan.ViewModels.Chat;

public class ChatNoaPageViewModel : ViewModelBase
{
    /// <summary>
    /// Polling interval for LoadMessages in milliseconds; 3000 means the thread is re-read every
    /// three seconds while the page is visible.
    /// </summary>
    const int milliseconds = 3000;

    private readonly IChatClient _chatClient;
    private readonly IMainPageSource _mainPageSource;
    private DeviceTimer? timer;
    private string? message;
    private int timeToWait = milliseconds;
    private ChatThreadClient? client;
    private List<GenericModel>? genderValues;
    private RangeObservableCollection<ChatMessage> chatMessageList = new();
    private DelegateCommand? sendMessageCommand;
    private DelegateCommand? reloadPageCommand;
    private DelegateCommand? makePremiumCommand;

    private DeviceTimer? Timer
    {
        get => timer;
        set
        {
            if (Equals(timer, value)) return;
            timer = value;
            OnPropertyChanged();
        }
    }
    
    public string? Message
    {
        get => message;
        set
        {
            if (string.Equals(message, value, StringComparison.Ordinal)) return;
            message = value;
            OnPropertyChanged();
        }
    }

    private int TimeToWait
    {
        get => timeToWait;
        set
        {
            if (timeToWait == value) return;
            timeToWait = value;
            OnPropertyChanged();
        }
    }

    private ChatThreadClient? Client
    {
        get => client;
        set
        {
            if (Equals(client, value)) return;
            client = value;
            OnPropertyChanged();
        }
    }

    public List<GenericModel>? GenderValues
    {
        get => genderValues;
        set
        {
            if (Equals(genderValues, value)) return;
            genderValues = value;
            OnPropertyChanged();
        }
    }

    public RangeObservableCollection<ChatMessage> ChatMessageList
    {
        get => chatMessageList;
        set
        {
            if (Equals(chatMessageList, value)) return;
            chatMessageList = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand? SendMessageCommand
    {
        get => sendMessageCommand;
        set
        {
            if (Equals(sendMessageCommand, value)) return;
            sendMessageCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand? ReloadPageCommand
    {
        get => reloadPageCommand;
        set
        {
            if (Equals(reloadPageCommand, value)) return;
            reloadPageCommand = value;
            OnPropertyChanged();
        }
    }
    
    public DelegateCommand? MakePremiumCommand
    {
        get => makePremiumCommand;
        set
        {
            if (Equals(makePremiumCommand, value)) return;
            makePremiumCommand = value;
            OnPropertyChanged();
        }
    }
    
    public ChatNoaPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IChatClient chatClient,
        IMainPageSource mainPageSource) : base(
        navigationService,
        eventAggregator,
        popupService,
        userSource)
    {
        _chatClient = chatClient;
        _mainPageSource = mainPageSource;
        SendMessageCommand = new DelegateCommand(async () => await RunSafe(SendMessageAction()));
        ReloadPageCommand = new DelegateCommand(async () => await RunSafe(LoadMessages(), false, "", true));
        MakePremiumCommand = new DelegateCommand(async () => await RunSafe(MakeProAction()));
    }
    
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        LoadMessagesPending();
    }
    
    public override void OnDisappearing()
    {
        base.OnDisappearing();
        Timer?.Stop();
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();
        if (mode == NavigationMode.New)
        {
            await RunSafe(LoadPage());
        }
    }

    private async Task LoadPage()
    {
        try
        {
            var identity = await _chatClient.InitializeAndGetIdentity();
            var chatClient = await _chatClient.CreateThread(User?.FirstName ?? "You", identity);
            Client = chatClient;
            await LoadMessages();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error loading chat page. Error: {e.Message}");
            // A failure in identity setup, thread creation or the first load closes the page,
            // since Client may still be null and nothing could be sent.
            await GoBack(animated: false);
        }
    }

    private async Task SendMessageAction()
    {
        if (string.IsNullOrEmpty(Message) || Client == null) return;
        var messageToSend = Message;
        // Clearing the field before the await empties the entry at once, and a second tap while
        // the send is pending finds Message empty and returns.
        Message = null;
        var response = await _chatClient.SendMessage(Client, messageToSend);
        if (!response) Message = messageToSend; // Restore the message if it fails to send
    }
    
    private void LoadMessagesPending()
    {
        // A new timer is built on every appearance, so coming back to the page resumes the polling
        // that OnDisappearing stopped.
        Timer = new DeviceTimer(async () => await LoadMessages(), TimeSpan.FromMilliseconds(TimeToWait));
        Timer.Start();
    }
    
    private async Task LoadMessages()
    {
        try
        {
            if (Client == null)
            {
                // No thread exists yet, either because LoadPage is still running or because it
                // failed, so this pass only restarts the timer.
                Timer?.Restart();
                return;
            }
            var messages = await _chatClient.GetMessages(Client);
            // Only text messages count, and they are sorted by Id so the list has a stable order.
            var messagesOrderList = messages
                .Where(x => x.Type == ChatMessageType.Text)
                .OrderBy(x => x.Id)
                .ToList();

            switch (messagesOrderList.Count)
            {
                case > 0:
                    // Drops the first message in Id order from what is shown, for example the
                    // introduction sent by InitializeChat when it sorts first.
                    messagesOrderList.RemoveAt(0);
                    break;
                case 0:
                    // An empty thread gets the introduction, which sends it and reloads on its
                    // own; this pass then carries on with the still-empty list.
                    await InitializeChat();
                    break;
            }

            // Only the counts are compared: 5 fetched messages against 5 shown skips the update
            // even if their contents differ, while any new message changes the count and replaces
            // the whole list.
            if (messagesOrderList.Count == ChatMessageList.Count)
            {
                Timer?.Restart();
                return;
            }
            // ReplaceRange changes a bound collection, so it is marshalled to the main thread; the
            // timer below restarts without waiting for it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ChatMessageList.ReplaceRange(messagesOrderList);
            });
            Timer?.Restart();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error loading chat messages. Error: {e.Message}");
            Timer?.Restart();
        }
    }

    private async Task InitializeChat()
    {
        try
        {
            GenderValues = _mainPageSource.GetGenders().ToList();
            var gender = GenderValues.Find(x => x.Id == User?.Gender);
            // Holds the current year minus the birth year, so someone born 30 calendar years ago
            // gives 30, with month and day ignored; with no date of birth the result is 18.
            var birthYear = DateTime.Now.AddYears((User?.DateOfBirth ?? DateTime.Now.AddYears(-18)).Year * -1).Year;
            Message = string.Format(Translate.Text("InitialChatAiMessage"), User?.FirstName, gender?.Value, birthYear);
            LocalEnv.Instance.Log.Info($"Initializing chat with message: {Message}");
            // Goes through SendMessageAction, which clears Message and restores it only on
            // failure; the reload then fetches the thread with the introduction in it.
            await SendMessageAction();
            await LoadMessages();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error initializing InitializeChat. Error: {e.Message}");
        }
    }
}
