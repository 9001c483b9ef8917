/*
 * Covers the journeys (maps) area from the balance quiz to playing a level. NewCouple links two
 * new users, optionally submits the same balance quiz answers for both, clears the app's caches
 * and restarts as the second user. Server reads as the app's user, and Partner acts as the first
 * user by logging in with the email in couple_info. OpenJourney, SelfEvaluate and AnswerLevelQuiz
 * must be chained in that order, since each starts on the screen the previous one left.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using velvivan.Libraries.Session;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section E: journeys (maps).</summary>
public class JobsETests
{
    /// <summary>Two new users linked as a stable couple; the app restarts as the second one. With balanced, both
    /// took the balance quiz (the app's own source), so the couple has a journey to reinforce.</summary>
    static AppDriver NewCouple(bool balanced = false)
    {
        var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            var first = $"e{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(first, "Secret123");
            await users.Login(first, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Ada" }, { "language", "en" } });
            // The invitation code is read while the first user is logged in, before the second
            // registers.
            var code = (await users.Get()).InvitationCode;
            var second = $"e{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(second, "Secret123");
            await users.Login(second, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Bo" }, { "language", "en" } });
            // Couple state 0 is passed when linking as the second user, and a refused link fails
            // the test.
            Assert.True(await users.LinkPartner(code, 0));
            if (!balanced) return;
            // Communication 1, 2, 5 score high and Intimacy 3, 4 low, so Intimacy is the journey to reinforce.
            var answers = new Dictionary<string, object> { { "1", 5 }, { "2", 1 }, { "3", 2 }, { "4", 5 }, { "5", 4 } };
            // The second user answers first, then the first user logs in and sends the same
            // answers. Logging back in as the second user means the restart comes up as them.
            Assert.True(await app.Resolve<IInitialQuizSource>().Respond(answers));
            await users.Login(first, "Secret123");
            Assert.True(await app.Resolve<IInitialQuizSource>().Respond(answers));
            await users.Login(second, "Secret123");
        });
        // Invalidating every cache before the restart keeps the app from starting on data cached
        // before the quiz answers and the link.
        app.Run(() => { LocalEnv.Instance.CacheManager.InvalidateAll(); return Task.CompletedTask; });
        app.Restart();
        return app;
    }

    static string Url(string path) => Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path;

    static StringContent Json(string json) => new(json, System.Text.Encoding.UTF8, "application/json");

    /// <summary>A call as the partner (the couple's first user), logged in on the server.</summary>
    static void Partner(Func<HttpClient, Task<HttpResponseMessage>> call)
    {
        using var http = new HttpClient();
        // The app user's own record supplies the partner's email under couple_info, so this needs
        // a live app session.
        var me = Server("auth/user");
        var login = http.PostAsync(Url("auth/login/"), Json(new JObject { ["email"] = me["couple_info"]["email"], ["password"] = "Secret123" }.ToString()))
            .GetAwaiter().GetResult();
        var key = (string)JObject.Parse(login.Content.ReadAsStringAsync().GetAwaiter().GetResult())["key"];
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", key);
        // A non-success response from the call fails the test. The lambda can read the response
        // before returning it.
        Assert.True(call(http).GetAwaiter().GetResult().IsSuccessStatusCode);
    }

    /// <summary>GET on the stand-in server as the app's logged-in user.</summary>
    static JObject Server(string path)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", LocalEnv.Instance.CurrentSession.Token);
        // GetStringAsync throws on a non-success status, so a failed read fails the test there.
        return JObject.Parse(http.GetStringAsync(Url(path)).GetAwaiter().GetResult());
    }

    /// <summary>From the first start to the journey to reinforce (Intimacy), through the Maps tab.</summary>
    static void OpenJourney(AppDriver app)
    {
        // Start closes the walkthrough, so this expects a fresh start.
        app.Tap("Start");
        app.Tap("Maps");
        app.WaitFor("Keep playing");
        app.Tap("Intimacy");
        Assert.Contains("Level 1", app.WaitFor("Level 1"));
    }

    /// <summary>The journey's self-evaluation: three answers, then Finish, back on the levels.</summary>
    static void SelfEvaluate(AppDriver app)
    {
        app.Tap("Self-evaluation");
        // Each of the three statements is answered with Agree.
        for (var i = 0; i < 3; i++) app.Tap("Agree");
        app.Tap("Finish");
        Assert.Contains("room to grow", app.WaitFor("room to grow"));
        app.Do("back");
        // WaitFor with "== MapDetailPage" waits until the screen text names that page.
        app.WaitFor("== MapDetailPage");
    }

    /// <summary>Level 1's couple quiz: one answer, then Next sends it; back on the level's activities.</summary>
    static void AnswerLevelQuiz(AppDriver app)
    {
        app.Tap("Level 1");
        app.Tap("Initial quiz");
        app.Tap("Dinner out");
        app.Tap("Next");
        app.WaitFor("== MapActivitiesPage");
    }

    /// <summary>
    /// The id of the level map shown on the activities page, used to read the level from the
    /// server.
    /// </summary>
    static int UserMapId(AppDriver app) =>
        app.ViewModel<velvivan.ViewModels.Journeys.MapActivitiesPageViewModel>().UserMap.Id;

    [Fact]
    public void BalanceQuizAnswersReachTheServerAndItsResultsOpen()
    {
        using var app = NewCouple();
        // The partner answers through the server first, so the app user's quiz is the couple's
        // second answer.
        Partner(http => http.PostAsync(Url("initial-quiz/answer/"), Json("{\"1\":5,\"2\":1,\"3\":2,\"4\":5,\"5\":4}")));
        app.Tap("Start");
        app.Tap("Maps");
        app.WaitFor("Take the quiz");
        // OK dismisses the prompt about taking the quiz.
        app.Tap("OK");
        Assert.Contains("5 Questions", app.WaitFor("Start the test"));
        app.Tap("Start the test");
        Assert.Contains("We solve arguments by talking.", app.WaitFor("1 / 5"));
        for (var i = 0; i < 5; i++) app.Tap("Agree");

        var stats = Server("user-progress/stats");
        // With both answers in, the quiz is no longer offered and two couple quizzes are listed.
        Assert.False((bool)stats["iq_available"]);
        Assert.Equal(2, stats["couple_quizzes"].Count());
        // Both answered: Intimacy scored lowest, so it is the couple's journey to reinforce.
        Assert.Equal(2, (int)Server("auth/user")["couple_detail"]["category_to_reinforce"]);

        // The second answer shows the results once the popup's bar is full.
        Assert.Contains("We are calculating your results", app.WaitFor("== LoadingAndFinishQuizPopup"));
        // Up to 15 is allowed while the popup's bar fills.
        Assert.Contains("Intimacy", app.WaitFor("== BalanceRelationshipResultPage", 15));
        var result = app.ViewModel<velvivan.ViewModels.InitialQuiz.BalanceRelationshipResultPageViewModel>();
        Assert.Equal(2, result.CategoryToReinforce.Id);
        Assert.Equal(2, result.Categories.Count);
    }

    [Fact]
    public void BrowsingJourneysOpensTheOneToReinforceAndLocksTheRest()
    {
        using var app = NewCouple(balanced: true);
        app.Tap("Start");
        app.Tap("Maps");
        app.WaitFor("Keep playing");
        // A free couple: the other journey asks for Pro.
        app.Tap("Communication");
        // Communication is locked for a free couple; "tap 1" closes the Pro popup before Intimacy
        // is opened.
        Assert.Contains("Unlock every map with Pro.", app.WaitFor("Unlock every map with Pro."));
        app.Do("tap 1");
        app.Tap("Intimacy");
        app.WaitFor("Level 1");

        var detail = app.ViewModel<velvivan.ViewModels.Journeys.MapDetailPageViewModel>();
        var levels = Server("usermaps/?category=2")["results"].Select(m => (int)m["id"]).ToList();
        // The view model wraps the server's levels with an entry of id 0 in front and -1 at the
        // end; for example, server ids 7 and 8 give 0, 7, 8, -1.
        Assert.Equal(new[] { 0 }.Concat(levels).Append(-1), detail.UserMaps.Select(m => m.Id));
        // Before the self-evaluation every level is locked.
        Assert.All(detail.UserMaps.Where(m => m.Id > 0), m => Assert.False(m.IsAvailable));
    }

    [Fact]
    public void ASelfEvaluationTheServerRefusesShowsAnError()
    {
        using var app = NewCouple(balanced: true);
        OpenJourney(app);
        app.Tap("Self-evaluation");
        for (var i = 0; i < 3; i++) app.Tap("Agree");
        // With the session ended on the server, the Finish request fails, and the page must show
        // its error text.
        app.EndSessionOnServer();
        Assert.Contains("There was an error", app.Tap("Finish"));
    }

    [Fact]
    public void SelfEvaluationIsSavedAndOpensTheFirstLevel()
    {
        using var app = NewCouple(balanced: true);
        OpenJourney(app);
        SelfEvaluate(app);

        var intimacy = Server("categories/")["results"].First(c => (int)c["id"] == 2);
        // The self-evaluation must produce the Intimacy feedback text on the server.
        Assert.Equal("Intimacy: room to grow (58%).", (string)intimacy["user_category_feedback"]["text"]);
        var levels = app.ViewModel<velvivan.ViewModels.Journeys.MapDetailPageViewModel>().UserMaps;
        // Only the level at position 1 opens, while position 2 stays locked.
        Assert.True(levels.First(m => m.PositionInMap == 1).IsAvailable);
        Assert.False(levels.First(m => m.PositionInMap == 2).IsAvailable);
    }

    [Fact]
    public void LevelQuizIsSentAndThenRemindsThePartner()
    {
        using var app = NewCouple(balanced: true);
        OpenJourney(app);
        SelfEvaluate(app);
        AnswerLevelQuiz(app);

        var map = Server($"usermaps/{UserMapId(app)}/");
        // This user's answer is recorded but the couple's is not yet, since the partner has not
        // answered.
        Assert.True((bool)map["initial_quiz_answered"]);
        Assert.False((bool)map["initial_couple_quiz_answered"]);
        // Answered, the partner not yet: tapping the quiz again reminds the partner.
        app.Tap("Initial quiz");
        // inbox is filled inside the partner call, because Partner returns nothing.
        JObject inbox = null;
        Partner(async http =>
        {
            var response = await http.GetAsync(Url("user-in-app-notifications/"));
            inbox = JObject.Parse(await response.Content.ReadAsStringAsync());
            return response;
        });
        // The reminder reaches the partner as notification code 010B.
        Assert.Contains(inbox["results"], n => (string)n["in_app_notification"]["code"] == "010B");
    }

    [Fact]
    public void PlayingALevelSavesTheActivityAndOpensTheNext()
    {
        using var app = NewCouple(balanced: true);
        OpenJourney(app);
        SelfEvaluate(app);
        AnswerLevelQuiz(app);

        app.Tap("Open question");
        app.WaitFor("== UserActivitiesPage");
        app.Do($"type {app.Target("input")} The trip to the sea");
        app.Tap("Send");
        // No popup may cover the activities page after sending.
        Assert.DoesNotContain("Popup (over", app.WaitFor("== MapActivitiesPage"));

        var first = Server($"usermaps/{UserMapId(app)}/")["user_activities"][0];
        Assert.True((bool)first["is_answered"]);
        Assert.Equal("The trip to the sea", (string)first["answer"]["response"]);
        // Entries with id 0 are dropped first, so activities[0] is the first real activity: it
        // must be answered and the next must be open.
        var activities = app.ViewModel<velvivan.ViewModels.Journeys.MapActivitiesPageViewModel>().UserActivities.Where(a => a.Id != 0).ToList();
        Assert.True(activities[0].IsAnswered);
        Assert.True(activities[1].IsAvailable);
    }

}
