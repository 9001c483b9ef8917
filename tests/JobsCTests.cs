/*
 * Drives the app through an AppDriver and checks both what its screens show and what the server
 * then holds. NewUsers creates fresh accounts through the app's IUserSource, optionally links them
 * as a couple, and restarts the app as the last one registered. Server reads or writes JSON over
 * plain HTTP, using either the current session's token or a token from LoginToken, so a test can
 * also act as the partner. Show sets the feed's SwipeCards current item directly, which lets a
 * test reach any card without swiping. Most tests follow one order: create users, open Cards from
 * Home, bring a card up, tap through it, then query the server.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using velvivan.Controls.SwipeCardsView;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.ViewModels.Base;
using velvivan.ViewModels.Card;
using velvivan.Views.Base;
using velvivan.Views.Cards;
using velvivan.Views.Home;
using velvivan.Views.Journeys;
using velvivan.Views.Walkthrough;
using velvivan.Models.User;
using Xunit;
using Xunit.Abstractions;

namespace velvivan.Tests;

/// <summary>Section C: Home, the card feed and answering activities.</summary>
public class JobsCTests
{
    readonly ITestOutputHelper _out;
    public JobsCTests(ITestOutputHelper output) => _out = output;

    /// <summary>A new user, or two linked through the app (the second enters the first one's code); the app restarts as the last one.</summary>
    static AppDriver NewUsers(bool couple, int coupleState = 1) => NewUsers(couple, out _, coupleState);

    /// <summary>
    /// Each user is logged in right after registering, so Updated, LinkPartner and Get act on that
    /// user's session. A GUID-based email gives every run new accounts. first returns the first
    /// registered email (Ada's when couple is true), so a test can later log that user in on the
    /// server while the app runs as the second.
    /// </summary>
    static AppDriver NewUsers(bool couple, out string first, int coupleState = 1)
    {
        var app = new AppDriver();
        var emails = new List<string>();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            // code is null for the first user, so only later users link; afterwards it holds the
            // previous user's invitation code, and a refused link fails the test through the
            // assertion.
            string code = null;
            foreach (var name in couple ? new[] { "Ada", "Bo" } : new[] { "Cy" })
            {
                var email = $"c{Guid.NewGuid():N}@example.com";
                emails.Add(email);
                await users.RegisterUser(email, "Secret123");
                await users.Login(email, "Secret123");
                await users.Updated(new Dictionary<string, object> { { "first_name", name }, { "language", "en" } });
                if (code != null) Assert.True(await users.LinkPartner(code, coupleState));
                code = (await users.Get()).InvitationCode;
            }
        });
        // The restart must follow the whole Run block, so the app comes up with the session of
        // whoever logged in last.
        app.Restart();
        first = emails[0];
        return app;
    }

    /// <summary>
    /// The token is read at each call, so after a restart it belongs to the app's current user.
    /// </summary>
    static string Token => LocalEnv.Instance.CurrentSession.Token;

    /// <summary>A request to the stand-in server with a user's token.</summary>
    static JToken Server(string path, string token = null, HttpMethod method = null, string body = null)
    {
        using var http = new HttpClient();
        // A null token falls back to the current session, while an explicit empty string, as
        // LoginToken passes for the login call, overrides it.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", token ?? Token);
        // The method defaults to GET. For example, "events/card-0001/" becomes the APP_SERVER_URL
        // value followed by /api/events/card-0001/.
        var request = new HttpRequestMessage(method ?? HttpMethod.Get, Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path);
        if (body != null) request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
        // The request is sent synchronously and the body is read whatever the status code, so an
        // error response is parsed like any other.
        var text = http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        // An empty body gives null, so callers may only index the result when the endpoint returns
        // content; the PATCH calls ignore it.
        return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
    }

    /// <summary>The token of another user, logged in on the server as the app would.</summary>
    static string LoginToken(string email) =>
        (string)Server("auth/login/", "", HttpMethod.Post, new JObject { ["email"] = email, ["username"] = email, ["password"] = "Secret123" }.ToString())["key"];

    /// <summary>The feed's card stack on the Cards page.</summary>
    static SwipeCards Stack(Page page) => ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<SwipeCards>().First();

    /// <summary>Brings the feed card with the title to the top of the stack, swiping nothing.</summary>
    static string Show(AppDriver app, string title)
    {
        var page = app.Page;
        app.Run(() =>
        {
            var stack = Stack(page);
            // First picks the first item whose title matches exactly and throws if none does. No
            // swipe happens, so no card state is recorded for the cards passed over.
            stack.CurrentItem = stack.ItemsSource.Cast<CardModel>().First(x => x.Title == title);
            return Task.CompletedTask;
        });
        // The returned screen text is what callers search for the card's content.
        return app.Host.WaitIdle();
    }

    /// <summary>Bo's feed opened from Home (the walkthrough closed first).</summary>
    static void OpenCards(AppDriver app)
    {
        // A fresh user lands on the walkthrough, which Start closes; otherwise the page is already
        // Home.
        if (app.Page is WalkthroughPage) app.Tap("Start");
        app.Tap("Cards");
        Assert.IsType<CardsPage>(app.Page);
    }

    /// <summary>A dating card of the user with the token, as the server lists it.</summary>
    static JToken DatingCard(string title, string token = null) =>
        Server("cards/dating/", token)["results"].First(x => (string)x["title"] == title);

    [Fact]
    public void ClosingTheWalkthroughMarksItReadAndItDoesNotComeBack()
    {
        using var app = NewUsers(false);
        Assert.IsType<WalkthroughPage>(app.Page);
        app.Tap("Start");
        Assert.IsType<HomePage>(app.Shown);
        // After Start, the server's walkthrough list must be empty, which is why the restart below
        // lands on Home again.
        Assert.Empty(Server("walkthrough/")["results"]);

        app.Restart();
        Assert.IsType<HomePage>(app.Shown);
    }

    [Fact]
    public void AModalNoticeClosedWithoutItsButtonStaysForNextTimeAndTheRateDialogFollows()
    {
        using var app = AppDriver.LoggedIn("ana@example.com");
        Assert.Contains("Hello Ana", app.WaitFor("Hello Ana"));
        // "tap 1" closes the notice without using its button, so the server must still list
        // exactly one modal notification.
        app.Do("tap 1");
        Assert.DoesNotContain("Hello Ana", app.Host.WaitIdle());
        Assert.Single(Server("user-modal-notifications/")["results"]);

        // 30 s after Home loads, the rate dialog: its secondary button opens the screen it names, and it is marked done.
        app.WaitFor("Send feedback", 40);
        app.Tap("Send feedback");
        Assert.StartsWith("email to info@company.example: App feedback", Assert.Single(app.Said));
        // Once this dialog is done, only the next one, with id 2, remains on the server.
        Assert.Equal(2, (int)Assert.Single(Server("rate_dialogs/")["results"])["id"]);

        // The next one's secondary button is no action: its primary button rates the app, and it is marked done too.
        app.Restart();
        app.WaitFor("Hello Ana");
        app.Do("tap 1");
        app.WaitFor("Not now", 40);
        app.Tap("Rate the app");
        Assert.Contains("play.google.com", app.Said.Last());
        // Rating from the second dialog marks it done as well, leaving the list empty.
        Assert.Empty(Server("rate_dialogs/")["results"]);
    }

    [Fact]
    public void SwipingCardsRecordsQuotesAsSeenAndOthersAsDiscarded()
    {
        using var app = NewUsers(false);
        OpenCards(app);
        // "Anon" on screen shows the feed has loaded with its first card before any swipe.
        Assert.Contains("Anon", app.Host.WaitIdle());
        app.Do("swipe left");
        app.Do("swipe right");
        // The left swipe on the first card gives card_state 1 and the right swipe on the second
        // gives 2.
        Assert.Equal(1, (int)Server("events/card-0001/")["card_state"]);
        Assert.Equal(2, (int)Server("events/card-0002/")["card_state"]);

        // Each kind of card shows its text and opens its page.
        Assert.Contains("Five ways to listen", Show(app, "Five ways to listen"));
        app.Tap("Read the article");
        // The article page's view model must hold the tapped post, checked by its title.
        Assert.Equal("Five ways to listen", Assert.IsType<velvivan.ViewModels.Learning.PostPageViewModel>(app.Page.BindingContext).Post.Title);
        app.Do("back");
        Assert.Contains("Love is a verb: it lives", Show(app, "Love is a verb"));
        // Each tuple holds a card title, the button that card shows, and text expected on its
        // CardDetailPage.
        foreach (var (title, button, text) in new[] { ("Say thank you for small things", "See advice", "Thank your partner"),
                     ("Two at the table", "See recommendation", "A short book"), ("A night in the old town", "See recommendation", "Two strangers"),
                     ("Bid for connection", "What is it?", "A small attempt") })
        {
            Show(app, title);
            Assert.Contains(text, app.Tap(button));
            Assert.IsType<CardDetailPage>(app.Page);
            app.Do("back");
        }
        // The card's title is a format with {0}, shown with the user's first name filled in.
        Assert.Contains("Welcome, Cy!", Show(app, "Welcome, {0}!"));
        // Target gives the index of the element with that text, and the play button is the next
        // index.
        app.Do($"tap {app.Target("Welcome, Cy!") + 1}");             // its play button
        Assert.IsType<velvivan.Views.Learning.VideoMediaPage>(app.Page);
        app.Do("back");
        Show(app, "New levels");
        app.Tap("Go to");
        Assert.IsType<JourneyPage>(app.Shown);
    }

    [Fact]
    public void ACardsJourneyButtonGoesBackToTheJourneysTab()
    {
        using var app = NewUsers(false);
        OpenCards(app);
        // The command is executed directly inside app.Run. The check for no InformationPopup shows
        // that switching to the journeys tab raised no error popup.
        app.Run(() => { app.ViewModel<CardsPageViewModel>().SelectJourneyCommand.Execute(); return Task.CompletedTask; });
        Assert.IsType<JourneyPage>(app.Shown);
        Assert.DoesNotContain("InformationPopup", app.Host.WaitIdle());
    }

    [Fact]
    public void TheDailyDigestShowsThePartnersAnswerAndLikesIt()
    {
        using var app = NewUsers(true, out var ada);
        var adaToken = LoginToken(ada);
        // The partner's own activity id is taken from their dating card list, and their answer is
        // written by PATCH before the app opens the digest.
        var adaActivity = (int)DatingCard("Share a smile", adaToken)["user_activity"]["id"];
        Server($"user-activities/{adaActivity}/", adaToken, HttpMethod.Patch, "{\"answer\":{\"response\":\"The rain\"}}");

        OpenCards(app);
        Show(app, "Your partner's answers");
        app.Tap("See answers");
        Assert.IsType<DailyCardPage>(app.Page);
        Assert.Contains("The rain", app.Host.WaitIdle());
        // Tapping the empty heart turns it into a filled one, and the like must reach the
        // partner's activity on the server.
        Assert.Contains("button: ❤", app.Tap("button: ♡"));
        Assert.True((bool)Server($"user-activities/{adaActivity}/")["answer"]["like"]);
        // Past the last card the digest closes, with no error on the way.
        app.Run(() => { app.ViewModel<DailyCardPageViewModel>().NextPageCommand.Execute(); return Task.CompletedTask; });
        Assert.IsType<CardsPage>(app.Page);
        Assert.DoesNotContain("InformationPopup", app.Host.WaitIdle());
    }

    [Fact]
    public void ASharedOpenQuestionIsAnsweredChatStyle()
    {
        using var app = NewUsers(true);
        OpenCards(app);
        Show(app, "Share a smile");
        app.Tap("Play");
        Assert.IsType<SharedActivityPage>(app.Page);
        var input = app.Target("input");
        // "type" enters text in the input at that index, and the send button is the next target.
        app.Do($"type {input} Your laugh");
        Assert.Contains("Great!", app.Do($"tap {input + 1}"));
        // A couple's popup has no button: closing it leaves the chat open with the new bubble.
        var chat = app.Do("tap 1");
        Assert.DoesNotContain("Great!", chat);
        Assert.Contains("Your laugh", chat);
        Assert.IsType<SharedActivityPage>(app.Page);
        app.Do("back");
        Assert.IsType<CardsPage>(app.Page);
        // Without a token, the card list is read as the app's user, whose answer must hold the
        // typed text.
        var mine = DatingCard("Share a smile")["user_activity"];
        Assert.Equal("Your laugh", (string)mine["answer"]["response"]);
    }

    [Fact]
    public void AnActivityIsAnsweredByPickingAnOption()
    {
        using var app = NewUsers(true);
        OpenCards(app);
        Show(app, "How you talk");
        app.Tap("Play");
        Assert.IsType<UserActivitiesPage>(app.Page);
        app.Tap("By message");
        Assert.Contains("Great!", app.Tap("Send"));
        var cards = app.Tap("Keep playing");
        Assert.IsType<CardsPage>(app.Page);
        Assert.DoesNotContain("InformationPopup", cards);
        // The option tapped is stored on the server as selected_option 12.
        Assert.Equal(12, (int)DatingCard("How you talk")["user_activity"]["answer"]["selected_option"]);
    }

    [Fact]
    public void ThePartnerIsRemindedThenTheirAnswerIsSeenAndLiked()
    {
        using var app = NewUsers(true, out var ada);
        var adaToken = LoginToken(ada);
        var mine = (int)DatingCard("How you talk")["user_activity"]["id"];
        // The app user answers first (option 11), so the card offers Notify, because only the
        // partner is left to answer.
        Server($"user-activities/{mine}/", null, HttpMethod.Patch, "{\"answer\":{\"selected_option\":11}}");

        OpenCards(app);
        Show(app, "How you talk");
        app.Tap("Notify");
        // The reminder must reach the partner's in-app inbox as a notification with code 010I.
        Assert.Contains(Server("user-in-app-notifications/", adaToken)["results"], n => (string)n["in_app_notification"]["code"] == "010I");

        var theirs = (int)DatingCard("How you talk", adaToken)["user_activity"]["id"];
        // Once the partner answers (option 13), going back and opening Cards again reloads the
        // feed, so the card offers Show results.
        Server($"user-activities/{theirs}/", adaToken, HttpMethod.Patch, "{\"answer\":{\"selected_option\":13}}");
        app.Do("back");
        OpenCards(app);
        Show(app, "How you talk");
        app.Tap("Show results");
        Assert.IsType<AnswerPage>(app.Page);
        // LikeCommand must set like on the partner's activity, read with the partner's token.
        app.Run(() => { app.ViewModel<AnswerPageViewModel>().LikeCommand.Execute(); return Task.CompletedTask; });
        Assert.True((bool)Server($"user-activities/{theirs}/", adaToken)["answer"]["like"]);
    }
}
