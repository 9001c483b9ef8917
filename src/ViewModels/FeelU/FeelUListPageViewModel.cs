using System.Diagnostics;
using velvivan.Models.FeelU;
using velvivan.ViewModels.LoginRegister.Sources;
using System.Threading.Tasks;
using velvivan.Models.Notification;
using velvivan.Models;
using velvivan.Models.User;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Utils;
using System.Linq;
using DryIoc.ImTools;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace velvivan.ViewModels.FeelU;

public class FeelUListPageViewModel : ViewModelBase {
    private readonly IFeelUSource _feelUSource;
    private readonly INotificationSource _notificationSource;
    
    private readonly Stopwatch _sessionTime = new();

    public int Position {
        get => field;
        set {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public int TotalPages {
        get => field;
        set {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsFinish {
        get => field;
        set {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public float Progress {
        get => field;
        set {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelectedOption {
        get => field;
        set {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    private GenericModel FeelUSelected {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    private RangeObservableCollection<FeelUModel> FeelU {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    } = [];

    private QuestionPagesModel CurrentQuestion {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public RangeObservableCollection<QuestionPagesModel> FeelUActivity {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    } = new();

    public DelegateCommand BackPageCommand {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand NextPageCommand {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand PositionChangedCommand {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<GenericModel> SelectedOptionCommand {
        get => field;
        set {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public FeelUListPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IFeelUSource feelUSource,
        INotificationSource notificationSource
    ) : base(navigationService, eventAggregator, popupService, userSource) {
        _feelUSource = feelUSource;
        _notificationSource = notificationSource;

        BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
        NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
        SelectedOptionCommand = new DelegateCommand<GenericModel>(SelectedOptionAction);
    }

    public override void OnAppearing() {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    

    public override void OnNavigatedFrom(INavigationParameters parameters) {
        _sessionTime.Stop();
        if (!IsAnswer) return;
        var textMessage = string.Format(Translate.Text("GoodForYouHaveSent"), "Feel You", User?.CoupleInfo?.FirstName);
        parameters.Add("ResponseSent", IsAnswer);
        parameters.Add("DisplayMessageInApp", textMessage);
        parameters.Add("DisplayImageInApp", "new_roulette.png");
    }

    public override async void OnNavigatedTo(INavigationParameters parameters) {
        switch (parameters.GetNavigationMode()) {
            case NavigationMode.New:
                await RunSafe(LoadPage());
                break;
            case NavigationMode.Back:
            default:
                return;
        }
    }

    private async Task LoadPage() {
        _sessionTime.Start();
        var emotions = await _feelUSource.List();
        if (emotions == null) {
            await GoBack(false, true);
            return;
        }
        
        FeelU.AddRange(emotions);

        var listEmotions = FeelU
            .Select(feelU => new GenericModel {
                Id = feelU.Id,
                Value = feelU.Title,
            })
            .ToList();
        
        FeelUActivity.Add(new QuestionPagesModel {
            Id = 0,
            PageType = PagesTypeEnum.Options,
            Question = string.Format(Translate.Text("SendFeelYouToCouple"), User?.CoupleInfo?.FirstName ?? Translate.Text("YourPartner")),
            Options = new RangeObservableCollection<GenericModel>(listEmotions)
        });
        
        FeelUActivity.Add(new QuestionPagesModel {
            Id = 1,
            PageType = PagesTypeEnum.Images,
        });
        
        FeelUActivity.Add(new QuestionPagesModel {
            Id = 2,
            PageType = PagesTypeEnum.Detail,
        });

        TotalPages = FeelUActivity.Count;
        CurrentQuestion = FeelUActivity[0];
        CheckSelectedOptionAndUpdateProgress();
    }

    private async Task MovePageAction(bool forward) {
        if (forward) {
            if (IsFinish) {
                await RunSafe(SendFeelU());
                return;
            }
            
            if (Position == TotalPages - 1) return;
            if (Position != TotalPages - 1) Position++;
        } else {
            if (Position != 0) Position--;
        }
        
        CheckSelectedOptionAndUpdateProgress();
    }

    private async Task SendFeelU() {
        
        if (User == null || FeelUSelected == null || FeelUActivity[2] == null) return;
        var result = await _notificationSource.SendNotificationAsync(new NotificationModel {
            Code = "027A",
            UserIdToSendNotification = User.CoupleInfo?.Id ?? 0,
            InstanceId = FeelUActivity[2].Value,
            Color = "#FFFFFF",
            Url = FeelUSelected.Value
        });

        IsAnswer = result;
        #if DEBUG
        IsAnswer = true;
        #endif
        await GoBack(false, !IsAnswer);
    }

    private void PositionChangedAction() {
        if (CurrentQuestion == null) return;
        CurrentQuestion = FeelUActivity[Position];
        IsFinish = Position == TotalPages - 1;
        CheckSelectedOptionAndUpdateProgress();
    }

    private void SelectedOptionAction(GenericModel optionSelected) {
        if (optionSelected?.Id == null || CurrentQuestion?.Options == null) return;

        foreach (var option in CurrentQuestion.Options) {
            option.Selected = option.Id == optionSelected.Id;
            if (!option.Selected) continue;
            FeelUSelected = option;
            FeelUActivity[2].CustomQuestion = option.Value;
        }

        IsSelectedOption = true;

        if (optionSelected.Value == null) return;
        if (CurrentQuestion.Id != 0) return;
        SetGifs(optionSelected);
    }

    private void SetGifs(GenericModel query) {
        if (query.Value == null) return;
        var emotion = FeelU.FindFirst(x => x.Id == query.Id);
        if (emotion.Gifs == null) return;
        var position = 0;
        var gifs = new RangeObservableCollection<GenericModel>();
        foreach (var gif in emotion.Gifs) {
            gifs.Add(new GenericModel {
                Id = position,
                Value = gif
            });
            position++;
        }

        FeelUActivity[1].Question = query.Value;
        FeelUActivity[2].Question = query.Value;
        FeelUActivity[2].Value = query.Id;
        FeelUActivity[1].Options = new RangeObservableCollection<GenericModel>(gifs);
    }

    private void CheckSelectedOptionAndUpdateProgress() {
        if (CurrentQuestion?.Options != null)
            IsSelectedOption = CurrentQuestion.Options.Any(x => x.Selected);
        Progress = (float)(Position + 1) / TotalPages;
    }
}
