/*
 * Drives a post detail page. On a new navigation it loads the post by id, loads the user's quiz
 * attempt for quiz posts, and then reads or creates the tracking events for the card that led here
 * and for the post itself. On a back navigation it saves the playback position and the card click,
 * reloads quiz posts, and, when the quiz reports an answer, refreshes the attempt, opens the
 * results and marks the card completed. Commands open the video page with the saved position,
 * start or review the quiz, restart a completed quiz and send like or dislike. Post, UserQuiz,
 * CardEvent, PostEvent, Position and CardInstanceGuid are shared across these steps, and the event
 * methods rely on LoadPage having set Post and CardInstanceGuid first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Log;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Libraries.i18n;
using velvivan.Models.Dialogs;
using velvivan.Models.Events;
using velvivan.Models.Posts;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Learning;

public class PostPageViewModel : ViewModelBase
{
    private readonly IEventSources _eventSources;
    private readonly IPostSources _postSources;
    private readonly IUserQuizSource _userQuizSource;

    /// <summary>
    /// CardEvent and PostEvent are set only in GetOrCreateEvents; LikeAction does nothing while
    /// PostEvent is null, and UpdateEvents skips card updates while CardEvent is null.
    /// </summary>
    private EventModel? cardEvent;
    private EventModel? postEvent;

    private PostModel? post;
    /// <summary>
    /// Playback offset of the post's video, restored from the post event's reproduction time or
    /// from the SessionTime returned by the video page, and sent back to the server as
    /// reproduction_time.
    /// </summary>
    private TimeSpan position;
    private UserQuizModel? userQuiz;
    private bool polling;
    /// <summary>
    /// Three states: true means liked, false means disliked, null means neither; LikeAction maps
    /// each to a like/dislike pair.
    /// </summary>
    private bool? like;
    private DelegateCommand? goToVideoCommand;
    private DelegateCommand? goToQuizCommand;
    private DelegateCommand? restartQuizCommand;
    private DelegateCommand<object>? likeCommand;
    private DelegateCommand? makeProCommand;


    private EventModel? CardEvent
    {
        get => cardEvent;
        set
        {
            // Each property setter in this class raises a change only when the new value differs
            // by Equals, so assigning the same reference again notifies nothing.
            if (Equals(cardEvent, value))
            {
                return;
            }

            cardEvent = value;
            OnPropertyChanged(nameof(CardEvent));
        }
    }

    private EventModel? PostEvent
    {
        get => postEvent;
        set
        {
            if (Equals(postEvent, value))
            {
                return;
            }

            postEvent = value;
            OnPropertyChanged(nameof(PostEvent));
        }
    }

    public PostModel? Post
    {
        get => post;
        set
        {
            if (Equals(post, value))
            {
                return;
            }

            post = value;
            OnPropertyChanged(nameof(Post));
        }
    }


    public TimeSpan Position
    {
        get => position;
        set
        {
            // TimeSpan equality compares ticks, so re-setting the same offset from SessionTime
            // raises no change.
            if (TimeSpan.Equals(position, value))
            {
                return;
            }

            position = value;
            OnPropertyChanged(nameof(Position));
        }
    }

    public UserQuizModel? UserQuiz
    {
        get => userQuiz;
        set
        {
            if (Equals(userQuiz, value))
            {
                return;
            }

            userQuiz = value;
            OnPropertyChanged(nameof(UserQuiz));
        }
    }

    public bool Polling
    {
        get => polling;
        set
        {
            if (polling == value)
            {
                return;
            }

            polling = value;
            OnPropertyChanged(nameof(Polling));
        }
    }


    public bool? Like
    {
        get => like;
        set
        {
            if (Equals(like, value))
            {
                return;
            }

            like = value;
            OnPropertyChanged(nameof(Like));
        }
    }

    public DelegateCommand? GoToVideoCommand
    {
        get => goToVideoCommand;
        set
        {
            if (Equals(goToVideoCommand, value))
            {
                return;
            }

            goToVideoCommand = value;
            OnPropertyChanged(nameof(GoToVideoCommand));
        }
    }

    public DelegateCommand? GoToQuizCommand
    {
        get => goToQuizCommand;
        set
        {
            if (Equals(goToQuizCommand, value))
            {
                return;
            }

            goToQuizCommand = value;
            OnPropertyChanged(nameof(GoToQuizCommand));
        }
    }

    public DelegateCommand? RestartQuizCommand
    {
        get => restartQuizCommand;
        set
        {
            if (Equals(restartQuizCommand, value))
            {
                return;
            }

            restartQuizCommand = value;
            OnPropertyChanged(nameof(RestartQuizCommand));
        }
    }


    public DelegateCommand<object>? LikeCommand
    {
        get => likeCommand;
        set
        {
            if (Equals(likeCommand, value))
            {
                return;
            }

            likeCommand = value;
            OnPropertyChanged(nameof(LikeCommand));
        }
    }

    public DelegateCommand? MakeProCommand
    {
        get => makeProCommand;
        set
        {
            if (Equals(makeProCommand, value))
            {
                return;
            }

            makeProCommand = value;
            OnPropertyChanged(nameof(MakeProCommand));
        }
    }

    public PostPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IEventSources eventSources,
        IPostSources postSources,
        IUserQuizSource userQuizSource
    ) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _eventSources = eventSources;
        _postSources = postSources;
        _userQuizSource = userQuizSource;
        // Only GoToQuizCommand wraps its action in RunSafe; LikeCommand is synchronous and takes
        // the bound parameter as an object that LikeAction converts to bool.
        GoToVideoCommand = new DelegateCommand(async () => await GoToVideoAction());
        GoToQuizCommand = new DelegateCommand(async () => await RunSafe(ShowShowInstructionsQuizAction()));
        RestartQuizCommand = new DelegateCommand(async () => await RestartQuizAction());
        LikeCommand = new DelegateCommand<object>(LikeAction);
        MakeProCommand = new DelegateCommand(async () => await MakeProAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        // Re-applied on every appearance so the status bar style is restored after returning from
        // other pages.
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Back and New are handled; any other navigation mode does nothing here.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                // SessionTime is the key DisplayResource sends to the video page; when it comes
                // back, the new position is stored and saved together with the card click before
                // the page is reloaded.
                if (parameters.ContainsKey("SessionTime"))
                {
                    Position = parameters.GetValue<TimeSpan>("SessionTime");
                    await RunSafe(UpdateEvents(true), false);
                }

                User = GetUserLocal();
                await ReloadPage(parameters);
                await CalculateIfAnswered(parameters);
                break;
            // LoadPage is awaited before GetOrCreateEvents because the events need Post.Guid and
            // CardInstanceGuid, which LoadPage sets.
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters), false);
                await GetOrCreateEvents();
                break;
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("CardInstanceGuid"))
        {
            CardInstanceGuid = NavigationUtil.GetValueNavigation<string>("CardInstanceGuid", parameters);
        }

        if (parameters.ContainsKey("PostObject"))
        {
            Post = NavigationUtil.GetValueNavigation<PostModel>("PostObject", parameters);
        }

        // ObjectId is read after PostObject, so when both are present it replaces the passed model
        // with one holding only the Id; either way the full post is fetched below by that Id.
        if (parameters.ContainsKey("ObjectId"))
        {
            var postId = parameters.GetValue<int>("ObjectId");
            Post = new PostModel
            {
                Id = postId
            };
        }

        // Without an Id nothing can be fetched, so the error is logged and the page goes back.
        if (Post?.Id == null)
        {
            LocalEnv.Instance.Log.Error($"Post.Id is null '{Post}', parameters: '{parameters}'");
            await GoBack(false, true);
            return;
        }

        try
        {
            // A null result from the post source also sends the user back instead of showing an
            // empty page.
            var updatedPost = await _postSources.GetPost((int)Post.Id);

            if (updatedPost == null)
            {
                await GoBack(false, true);
                return;
            }
            Post = updatedPost;
            Post.Owner = updatedPost.Owner;
            Post.Content = updatedPost.Content;
            Post.PlainContent = updatedPost.PlainContent;
            Post.CreationDatetime = updatedPost.CreationDatetime;
            Post.Resource = updatedPost.Resource;
            Post.Duration = updatedPost.Duration;
            Post.PreviewResource = updatedPost.PreviewResource;
            Post.PreviewDuration = updatedPost.PreviewDuration;
            Post.Link = updatedPost.Link;
            // Loads the quiz attempt only for quiz posts; other types leave UserQuiz untouched.
            await CalculateQuiz();
        }
        catch
        {
            LocalEnv.Instance.Log.Error($"Error loading post {Post?.Id}");
            await GoBack(false, true);
        }

        // An "Action" of "MakeQuiz" opens the quiz or its results right after loading; for posts
        // without a quiz attempt GoToQuizOrSeeResults returns without navigating.
        if (NavigationUtil.GetValueNavigation<string>("Action", parameters) == "MakeQuiz")
        {
            await GoToQuizOrSeeResults();
        }
    }

    private async Task ReloadPage(INavigationParameters parameters)
    {
        // Only quiz posts are reloaded on return, and the quiz cache is invalidated before the
        // reload that calls GetAndCrate again.
        if (Post is not { Type: PostTypeEnum.Quiz })
        {
            return;
        }
        _userQuizSource.InvalidateCache();
        await RunSafe(LoadPage(parameters));
    }


    private async Task GetOrCreateEvents()
    {
        // If the card event cannot be found, the method returns before the post event is read or
        // created, so PostEvent stays null and liking is disabled.
        if (CardInstanceGuid != null)
        {
            CardEvent = await _eventSources.Detail(CardInstanceGuid);
            if (CardEvent == null)
            {
                LocalEnv.Instance.Log.Error("Error getting card event with instance_guid: " + CardInstanceGuid);
                return;
            }

            // The card is marked seen only after its event was found.
            await _eventSources.Seen(CardInstanceGuid); // Mark card as seen
        }

        if (Post?.Guid == null)
        {
            return;
        }


        // An existing post event restores the position and the like state; a new one is created
        // with the post's Guid and type and then read back, with no state to restore.
        PostEvent = await _eventSources.Detail(Post.Guid);
        if (PostEvent != null)
        {
            UpdatePostByPostEvent(PostEvent);
        }
        else
        {
            var postEventCreate = new Dictionary<string, object>
            {
                ["instance_guid"] = Post.Guid,
                ["event_type"] = GeneralValues.Post
            };
            await _eventSources.Create(postEventCreate);
            PostEvent = await _eventSources.Detail(Post.Guid);
        }
    }

    private async Task CalculateQuiz()
    {
        if (Post?.Type == PostTypeEnum.Quiz)
        {
            // Post.Id was checked non-null in LoadPage before this call, which makes the int cast
            // hold on the load path.
            UserQuiz = await _userQuizSource.GetAndCrate((int)Post.Id);
        }
    }

    private void UpdatePostByPostEvent(EventModel postEvent)
    {
        if (postEvent == null)
        {
            return;
        }

        // The position is only overwritten when the event holds a reproduction time, so a null
        // keeps the current Position.
        if (postEvent.ReproductionTime != null)
        {
            Position = (TimeSpan)postEvent.ReproductionTime;
        }

        // The dislike check runs second, so an event with both flags set ends as Like = false;
        // with neither set, Like keeps its previous value.
        if (postEvent.Like)
        {
            Like = true;
        }

        if (postEvent.Dislike)
        {
            Like = false;
        }
    }

    private async Task GoToVideoAction()
    {
        // IsClickedButton blocks a second tap while the video page is being opened and is cleared
        // once the navigation task completes.
        if (Post?.Resource == null || IsClickedButton)
        {
            return;
        }

        IsClickedButton = true;
        await DisplayResource(Post.Resource);
        IsClickedButton = false;
    }

    private async Task ShowShowInstructionsQuizAction()
    {
        if (UserQuiz == null)
        {
            return;
        }

        // Completed quizzes and quizzes without instructions go straight to the quiz or its
        // results; otherwise the instructions page opens first with the quiz object.
        if (UserQuiz?.Quiz?.Instructions == null || UserQuiz.IsCompleted)
        {
            await GoToQuizOrSeeResults();
        }
        else
        {
            await NavigationService.NavigateAsync("PostQuizInstructionsPage",
                new NavigationParameters
                {
                    { "ObjectForDialog", UserQuiz.Quiz }
                }
            );
        }
    }

    private async Task RestartQuizAction()
    {
        // Restarting is allowed only for a completed attempt; a null UserQuiz also stops here.
        if (UserQuiz?.IsCompleted != true)
        {
            return;
        }

        // Without a confirmation message the attempt is deleted at once; with one, the user must
        // confirm in a popup, and a null popup result cancels the restart.
        if (UserQuiz?.Quiz?.ConfirmRestartMessage == null)
        {
            await DeleteQuizAndRetry();
        }
        else if (UserQuiz?.Quiz?.ConfirmRestartMessage != null)
        {
            var popupResult = await PopupService.Show(new InformationPopup(
                    new PopupParameters
                    {
                        Title = Translate.Text("RestartTitle"),
                        Message = UserQuiz.Quiz.ConfirmRestartMessage,
                        ButtonText = Translate.Text("OkLetsGo"),
                        CenterContent = true
                    }
                )
            );
            if (popupResult == null)
            {
                return;
            }

            await DeleteQuizAndRetry();
        }
    }

    private void LikeAction(object likeObject)
    {
        try
        {
            if (PostEvent == null || Post?.Guid == null)
            {
                return;
            }

            // Convert.ToBoolean accepts a bool, the strings "True"/"False" in any case, or a
            // number (non-zero is true); a null object gives false. A string such as "1" throws
            // FormatException, which the outer catch logs.
            var convertedLike = Convert.ToBoolean(likeObject);
            // Like is set before the request, and the request is queued on the main thread, so
            // LikeAction returns before the server update runs.
            Like = convertedLike;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var query = new Dictionary<string, object>
                    {
                        ["instance_guid"] = Post.Guid,
                        ["event_type"] = GeneralValues.Post
                    };

                    // Example: Like = false sends like=false and dislike=true; Like = null sends
                    // both as false to clear the reaction.
                    if (Like is true)
                    {
                        query.Add("like", true);
                        query.Add("dislike", false);
                    }
                    else if (Like is false)
                    {
                        query.Add("like", false);
                        query.Add("dislike", true);
                    }
                    else
                    {
                        query.Add("like", false);
                        query.Add("dislike", false);
                    }

                    await _eventSources.Updated(Post.Guid, query);
                }
                catch (Exception ex)
                {
                    // Failures inside the queued request are tracked, shown to the user in a popup
                    // and logged, because nothing awaits this lambda.
                    Crashes.TrackError(ex);
                    await PopupService.Show(new InformationPopup(
                            new PopupParameters
                            {
                                Title = Translate.Text("Information"),
                                Message = Translate.Text("ErrorInRequest")
                            }
                        )
                    );
                    LocalEnv.Instance.Log.Error($"Exception in LikeDislikeEvent: {ex.Message}");
                }
            });
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Exception in convert object to boolean: {ex.Message}");
        }
    }

    private async Task DeleteQuizAndRetry()
    {
        if (UserQuiz?.Id == null)
        {
            return;
        }

        // Connectivity is checked before deleting, so an offline user gets a popup and the attempt
        // is kept.
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.Show(new InformationPopup(
                    new PopupParameters
                    {
                        Title = Translate.Text("Information"),
                        Message = Translate.Text("NoInternet")
                    }
                )
            );
            return;
        }


        await RunSafe(DeleteQuiz((int)UserQuiz.Id));
    }

    private async Task DeleteQuiz(int id)
    {
        try
        {
            // After the delete, CalculateQuiz reads the attempt again through GetAndCrate so
            // UserQuiz reflects the state after deletion.
            await _userQuizSource.Delete(id); // Delete quiz
            await CalculateQuiz(); // Calculate quiz again
        }
        catch (Exception ex)
        {
            LocalEnv.Instance.Log.Error("Exception in deleting quiz : " + ex.Message);
            await PopupService.Show(new InformationPopup(
                    new PopupParameters
                    {
                        Title = Translate.Text("Information"),
                        Message = Translate.Text("ErrorInRequest")
                    }
                )
            );
        }
    }

    private async Task GoToQuizOrSeeResults()
    {
        if (UserQuiz == null)
        {
            return;
        }

        // Completed attempts open the results page; others open the quiz itself.
        if (UserQuiz.IsCompleted)
        {
            await NavigateToQuizResult();
        }
        else
        {
            await GoToMakeQuiz();
        }
    }

    private async Task DisplayResource(string resource)
    {
        // Position is sent as SessionTime, and OnNavigatedTo reads that key back on return to save
        // the new position.
        await NavigationService.NavigateAsync("VideoMediaPage", new NavigationParameters
        {
            { "Animation", resource },
            { "Title", Post?.Title },
            { "Category", Post?.Type },
            { "Image", Post?.Image },
            { "SessionTime", Position }
        });
    }


    private async Task GoToMakeQuiz()
    {
        if (UserQuiz == null)
        {
            return;
        }

        // The whole attempt is passed to the quiz page, together with the post's category.
        await NavigationService.NavigateAsync("PostQuizPage", new NavigationParameters
        {
            { "ObjectForDialog", UserQuiz },
            { "Category", Post?.Category }
        });
    }

    private async Task CalculateIfAnswered(INavigationParameters parameters)
    {
        // Acts only when the returning page sent IsAnswer = true; a missing key or false does
        // nothing.
        if (!parameters.ContainsKey("IsAnswer"))
        {
            return;
        }

        if (!parameters.GetValue<bool>("IsAnswer"))
        {
            return;
        }

        // The refresh and the move to the results page are queued on the main thread and not
        // awaited, so the card completion below can run before they finish.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                if (Post == null)
                {
                    return;
                }

                _userQuizSource.InvalidateCache();
                UserQuiz = await _userQuizSource.GetAndCrate((int)Post.Id);
                await NavigateToQuizResult();
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Exception loading quiz : " + ex.Message);
            }
        });

        await UpdateEvents(false, true);
    }

    /// <summary>
    /// The two flags select separate modes, and isUpdated wins when both are true; with neither set
    /// the method does nothing.
    /// </summary>
    private async Task UpdateEvents(bool isUpdated = false, bool isCompleted = false)
    {
        if (isUpdated)
        {
            if (CardEvent != null && CardInstanceGuid != null)
            {
                var cardEventUpdate = new Dictionary<string, object>
                {
                    ["card_state"] = CardAction.Click
                };
                await _eventSources.Updated(CardInstanceGuid, cardEventUpdate);
            }

            // A zero position or a post without Guid saves no reproduction time, though the card
            // click above has already been sent.
            if (Position == TimeSpan.Zero || Post?.Guid == null)
            {
                return;
            }

            // The format keeps only the hours, minutes and seconds fields; for example 1 minute
            // 5.5 seconds becomes "00:01:05.500000", and any days component is not included.
            var postEventUpdate = new Dictionary<string, object>
            {
                ["reproduction_time"] = Position.ToString(@"hh\:mm\:ss\.ffffff")
            };
            await _eventSources.Updated(Post.Guid, postEventUpdate);
        }
        else if (isCompleted)
        {
            // Completion is recorded only for the card; without a card event or instance guid
            // nothing is sent.
            if (CardEvent == null || CardInstanceGuid == null)
            {
                return;
            }

            var cardEventUpdate = new Dictionary<string, object>
            {
                ["card_state"] = CardAction.Completed
            };
            await _eventSources.Updated(CardInstanceGuid, cardEventUpdate);
        }
    }

    private async Task NavigateToQuizResult()
    {
        if (UserQuiz == null)
        {
            return;
        }

        // IsPending is filled from IsCompletedCouple, so the results page receives that flag
        // alongside the attempt.
        await NavigationService.NavigateAsync("PostQuizResultsPage", new NavigationParameters
        {
            { "ObjectForDialog", UserQuiz },
            { "IsPending", UserQuiz.IsCompletedCouple }
        });
    }
}
