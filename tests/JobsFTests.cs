/*
 * Covers the Explore tab: posts by category, likes, video and podcast playback, post quizzes and
 * saved posts. NewUser registers a user through the app, optionally premium, and restarts on the
 * tabs. OpenExplore reaches the tab and closes its dialog when one appears. Server reads JSON as
 * the current session, and OnUi runs a plain action through app.Run so view model commands and
 * property sets go through the driver.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using velvivan.ViewModels.Home;
using velvivan.ViewModels.Learning;
using velvivan.Views.Learning;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section F: learning in the Explore tab — posts, their quizzes and saved posts.</summary>
public class JobsFTests
{
    /// <summary>A new user with a complete profile, logged in through the app and started again on the tabs.</summary>
    static AppDriver NewUser(bool premium = false)
    {
        var email = $"f{Guid.NewGuid():N}@example.com";
        var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(email, "Secret123");
            await users.Login(email, "Secret123");
            var data = new Dictionary<string, object> { { "first_name", "Flo" }, { "language", "en" } };
            // The premium flag is sent only when asked for; the saved-posts test asks for it.
            if (premium) data.Add("premium", true);
            await users.Updated(data);
        });
        app.Restart();
        return app;
    }

    /// <summary>The Explore tab, past the walkthrough and the tab's own notice.</summary>
    static string OpenExplore(AppDriver app)
    {
        app.Do("back");
        // "back" leaves the walkthrough and the third target opens Explore. When a MainDialogPopup
        // shows, "tap 1" closes it and that screen is returned instead.
        var screen = app.Do("tap 3");
        return screen.Contains("MainDialogPopup") ? app.Do("tap 1") : screen;
    }

    /// <summary>What the server holds for the logged-in user.</summary>
    static JToken Server(string path)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Authorization", "Token " + LocalEnv.Instance.CurrentSession.Token);
        // .Result blocks until the body arrives, and a non-success status throws.
        return JToken.Parse(http.GetStringAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path).Result);
    }

    static void OnUi(AppDriver app, Action action) => app.Run(() => { action(); return Task.CompletedTask; });

    [Fact]
    public void ExploreAPostByCategoryRateItAndPlayItsVideoThenAPodcast()
    {
        using var app = NewUser();
        OpenExplore(app);
        var list = app.Tap("Communication");
        Assert.IsType<PostListPage>(app.Page);
        Assert.Contains("Five ways to listen", list);
        // The category list must hold posts of Communication only.
        Assert.DoesNotContain("Small gestures", list);

        app.Tap("Talking after a fight");
        var post = Assert.IsType<PostPageViewModel>(app.Page.BindingContext);
        // LikeCommand with true must record like on the post's server event.
        OnUi(app, () => post.LikeCommand.Execute(true));
        Assert.True((bool)Server("events/post-0002/")["like"]);

        app.Tap("Watch the video");
        var video = Assert.IsType<VideoMediaPageViewModel>(app.Page.BindingContext);
        // The video page gets the post's video URL and no image.
        Assert.Equal(("https://media.example/posts/talking-after-a-fight.mp4", null), (video.Resource, video.Image));
        OnUi(app, () => video.Position = TimeSpan.FromSeconds(42));
        app.Do("back");
        // The player's position comes back to the post, for the next play.
        Assert.Equal(TimeSpan.FromSeconds(42), post.Position);
        // The server keeps the position as reproduction_time in the text form shown.
        Assert.Equal("00:00:42.000000", (string)Server("events/post-0002/")["reproduction_time"]);

        // A podcast plays in its post: the time left runs down while it plays and stands still once paused.
        app.Do("back");
        app.Do("back");
        app.Tap("Small gestures");
        // Matches the time-left label, a line holding only a minus and mm:ss, such as "  -03:15".
        var timeLeft = new Regex(@"^\s*-\d\d:\d\d$");
        string[] Screen() => app.Host.WaitIdle().Split('\n');
        string Left() => Screen().First(timeLeft.IsMatch);
        var start = Left();
        // After the time-left line, the first line starting with '[' is taken and its first number
        // used as the play button's index; for example, "[17] play" gives 17.
        var play = int.Parse(Regex.Match(Screen().SkipWhile(l => !timeLeft.IsMatch(l)).First(l => l.TrimStart().StartsWith('[')), @"\d+").Value);
        app.Do($"tap {play}");
        // 2.5 s of playback must change the time left.
        Thread.Sleep(2500);
        Assert.NotEqual(start, Left());
        app.Do($"tap {play + 1}"); // pause: the rewind button shows before it now
        var paused = Left();
        Thread.Sleep(2000);
        // Paused, the label must not move over 2 s.
        Assert.Equal(paused, Left());
    }

    [Fact]
    public void TakeAPostsQuizAndSeeTheResults()
    {
        using var app = NewUser();
        OpenExplore(app);
        app.Tap("What is your love style?");
        app.Tap("Take the quiz");
        Assert.IsType<PostQuizInstructionsPage>(app.Page);
        app.Tap("Let's go");
        Assert.IsType<PostQuizPage>(app.Page);
        app.Tap("Talk");
        var results = app.Tap("A letter");

        Assert.IsType<PostQuizResultsPage>(app.Page);
        Assert.Contains("Say it often.", results);
        Assert.Contains("100 %", results);
        // Both answers are stored as ids 1 and 4, sorted first so their order on the server does
        // not matter.
        Assert.Equal(new[] { 1, 4 }, Server("quiz/user-answer/")["results"].Select(a => (int)a["answer"]).OrderBy(a => a));
    }

    [Fact]
    public void AQuizAnswerTheServerRefusesShowsAnError()
    {
        using var app = NewUser();
        OpenExplore(app);
        app.Tap("What is your love style?");
        app.Tap("Take the quiz");
        app.Tap("Let's go");
        // With the session ended, sending the first answer fails and the page shows the connection
        // error.
        app.EndSessionOnServer();
        Assert.Contains("Check your internet connection", app.Tap("Talk"));
    }

    [Fact]
    public void SavePostsAndSeeTheSavedList()
    {
        using var app = NewUser(premium: true);
        OpenExplore(app);
        var discover = app.ViewModel<DiscoverPageViewModel>();
        // Single throws unless exactly one post has this title.
        var listen = discover.ListPost.Single(p => p.Title == "Five ways to listen");
        OnUi(app, () => discover.SavePostCommand.Execute(listen));
        Assert.Equal("post-0001", (string)Server("posts/saved/")["results"].Single()["guid"]);

        var saved = app.Tap("Saved content");
        Assert.IsType<SavedPostsPage>(app.Page);
        Assert.Contains("Five ways to listen", saved);

        // Unsaving from the list removes it there and on the server; Explore reloads its posts on return.
        var savedList = Assert.IsType<SavedPostsPageViewModel>(app.Page.BindingContext);
        // SavePostCommand on an already saved post unsaves it.
        OnUi(app, () => savedList.SavePostCommand.Execute(savedList.SavedPostsList.Single()));
        Assert.Contains("You have no saved content yet", app.Host.WaitIdle());
        Assert.Empty(Server("posts/saved/")["results"]);
        app.Do("back");
        Assert.False(app.ViewModel<DiscoverPageViewModel>().ListPost.Single(p => p.Title == "Five ways to listen").IsSaved);
        // NotSame shows that Explore reloaded new post objects on return rather than changing the
        // old one.
        Assert.NotSame(listen, app.ViewModel<DiscoverPageViewModel>().ListPost.Single(p => p.Title == "Five ways to listen"));
    }
}
