/*
 * Drives the main tabbed page's bottom bar colours and listens for push notifications. The bar's
 * three colours are swapped as a set whenever a BottomBarStyleEvent arrives, each set being looked
 * up by resource key through ResourcesUtils. Firebase Cloud Messaging notifications are subscribed
 * to on first navigation, and each non-null one publishes ReloadNotificationEvent so other views
 * can refresh. Dispose removes the Firebase handler again.
 */
using Plugin.Firebase.CloudMessaging;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Home;

public class MainPageViewModel : ViewModelBase, IDisposable
{
    private const string BaseDark = "BaseDark";
    private const string BaseLight = "BaseLight";
    private const string BeigeLight = "BeigeLight";
    private const string Gray400 = "Gray400";
    private const string Gray500 = "Gray500";

    # region Public Properties
    
    /// <summary>
    /// Starts with the dark scheme; SetBottomBarStyle later replaces all three colours together.
    /// </summary>
    public Color BarBackgroundColor
    {
        get;
        set 
        { 
            if (Equals(field, value)) return;
            field = value; 
            OnPropertyChanged(); 
        }
    } = ResourcesUtils.GetColorByKey(BaseDark);

    public Color SelectedTabColor
    {
        get;
        set 
        { 
            if (Equals(field, value)) return;
            field = value; 
            OnPropertyChanged(); 
        }
    } = ResourcesUtils.GetColorByKey(BaseLight);

    public Color UnselectedTabColor
    {
        get;
        set 
        { 
            if (Equals(field, value)) return;
            field = value; 
            OnPropertyChanged(); 
        }
    } = ResourcesUtils.GetColorByKey(Gray500);

    #endregion

    public MainPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, 
        IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        eventAggregator.GetEvent<BottomBarStyleEvent>().Subscribe(SetBottomBarStyle);
    }

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                // Subscribing only on New navigation keeps back navigation from attaching the same
                // handler a second time.
                CrossFirebaseCloudMessaging.Current.NotificationReceived += NotificationReceived;
                break;
        }
    }

    private void SetBottomBarStyle(AppStyle style)
    {
        // Light, Beige and any unlisted style all use a dark selected tab and Gray400 unselected
        // tabs. Light and the default share the same set, and Beige differs only in the bar
        // background. Dark inverts the bar to a dark background with a light selected tab.
        switch (style)
        {
            case AppStyle.Light:
                BarBackgroundColor = ResourcesUtils.GetColorByKey(BaseLight);
                SelectedTabColor = ResourcesUtils.GetColorByKey(BaseDark);
                UnselectedTabColor = ResourcesUtils.GetColorByKey(Gray400);
                break;
            case AppStyle.Dark:
                BarBackgroundColor = ResourcesUtils.GetColorByKey(BaseDark);
                SelectedTabColor = ResourcesUtils.GetColorByKey(BaseLight);
                UnselectedTabColor = ResourcesUtils.GetColorByKey(Gray500);
                break;
            case AppStyle.Beige:
                BarBackgroundColor = ResourcesUtils.GetColorByKey(BeigeLight);
                SelectedTabColor = ResourcesUtils.GetColorByKey(BaseDark);
                UnselectedTabColor = ResourcesUtils.GetColorByKey(Gray400);
                break;
            default:
                BarBackgroundColor = ResourcesUtils.GetColorByKey(BaseLight);
                SelectedTabColor = ResourcesUtils.GetColorByKey(BaseDark);
                UnselectedTabColor = ResourcesUtils.GetColorByKey(Gray400);
                break;
        }
    }
    
    private void NotificationReceived(object? sender, Plugin.Firebase.CloudMessaging.EventArgs.FCMNotificationReceivedEventArgs receive)
    {
        try
        {
            var notification = receive.Notification;
            // A notification without a payload is only logged, and no reload event is sent.
            if (notification is null)
            {
                LocalEnv.Instance.Log.Info("Notification received");
                return;
            }
            var title = notification.Title;
            var body = notification.Body;
            var data = notification.Data;
        
            LocalEnv.Instance.Log.Info($"Notification received: {title} - {body} - {data}");
        
            // Other view models subscribe to this event to refresh notification data.
            EventAggregator.GetEvent<ReloadNotificationEvent>().Publish();
        }
        catch (Exception e)
        {
            // Errors are logged rather than rethrown, because this runs inside the Firebase event
            // callback.
            LocalEnv.Instance.Log.Error("Error processing notification: " + e.Message);
        }
    }
    
    public void Dispose()
    {
        // Removing the handler lets the Firebase singleton stop holding this view model through
        // its event.
        CrossFirebaseCloudMessaging.Current.NotificationReceived -= NotificationReceived;
    }
    
}
