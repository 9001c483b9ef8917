/*
 * End-to-end tests of the roulette and the premium couple games, driving the app through AppDriver
 * and checking the answers stored on the server at APP_SERVER_URL. NewCouple registers two users,
 * links them through IUserSource and restarts the app as the second one; PremiumCouple then buys a
 * subscription through the paywall while a purchase is set on InAppBillingStandIn. OpenAward
 * fetches the premium topic of a given activity type and navigates to the game page with the
 * parameters the roulette's Play would pass, using the NavigationService of the shown view model,
 * found by reflection. Server normally reads as the app's session, but after Login it reads as the
 * partner through the static token, which the constructor clears.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using velvivan.Libraries.Session;
using Plugin.InAppBilling;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Models.ActivitiesTopic;
using velvivan.Models.User;
using velvivan.ViewModels.ActivityPremium;
using velvivan.ViewModels.FeelU;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section D: the roulette and the couple games it awards.</summary>
public class JobsDTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this resets the static token and Server reads
    /// as the app's own session again.
    /// </summary>
    public JobsDTests() => token = null;

    /// <summary>Two new users linked through the app (the second one enters the first one's code); the app restarts as the second one.</summary>
    static AppDriver NewCouple(out string partner)
    {
        var app = new AppDriver();
        // partner gets the first address; the app ends up logged in as the second user, who enters
        // the first one's code.
        var first = partner = $"d{Guid.NewGuid():N}@example.com";
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(first, "Secret123");
            await users.Login(first, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Ada" }, { "language", "en" } });
            var code = (await users.Get()).InvitationCode;
            var second = $"d{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(second, "Secret123");
            await users.Login(second, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Bo" }, { "language", "en" } });
            Assert.True(await users.LinkPartner(code, 0));
        });
        // The restart brings the app up with the saved session, which belongs to the second user.
        app.Restart();
        return app;
    }

    static string token;

    /// <summary>GET on the stand-in server as the app's logged-in user (or the one logged in with Login).</summary>
    static JObject Server(string path)
    {
        using var http = new HttpClient();
        // token takes priority when set, so after Login every read is made as the partner until
        // token is cleared.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", token ?? LocalEnv.Instance.CurrentSession.Token);
        return JObject.Parse(http.GetStringAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path).GetAwaiter().GetResult());
    }

    static void Login(string email)
    {
        using var http = new HttpClient();
        // The same address goes in as both email and username, with the password every test user
        // is given.
        var body = new StringContent(new JObject { ["email"] = email, ["username"] = email, ["password"] = "Secret123" }.ToString(), System.Text.Encoding.UTF8, "application/json");
        var response = http.PostAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/auth/login/", body).GetAwaiter().GetResult();
        // The "key" field of the login reply becomes the token, and it stays set until cleared.
        token = (string)JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult())["key"];
    }

    /// <summary>Opens a page as the app's own navigation does from the page shown.</summary>
    static void Open(AppDriver app, string page, NavigationParameters parameters = null) =>
        app.Run(() => app.ViewModel<velvivan.ViewModels.ViewModelBase>().GetType().GetProperty("NavigationService",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!
            .GetValue(app.ViewModel<velvivan.ViewModels.ViewModelBase>()) is INavigationService nav
            ? nav.NavigateAsync(page, parameters ?? new NavigationParameters())
            : Task.CompletedTask);

    /// <summary>A new couple, then a paid subscription bought through the Me tab's paywall, the store holding the purchase.</summary>
    static (AppDriver app, string partner) PremiumCouple()
    {
        var app = NewCouple(out var partner);
        Dismiss(app);
        // The walkthrough can come up after the notices; its first button closes it.
        if (app.Host.WaitIdle().Contains("== WalkthroughPage ==")) app.Do("tap 1");
        app.Tap("tab: Me");
        app.Tap("Start your free trial");
        // The purchase is set just before the buy button and cleared in finally, so later tests
        // find no purchase set.
        InAppBillingStandIn.SetPurchase(new InAppBillingPurchase { ProductId = "sub_month", PurchaseToken = "tok-" + Guid.NewGuid(), TransactionDateUtc = DateTime.UtcNow });
        try { app.Tap("Start Monthly"); }
        finally { InAppBillingStandIn.SetPurchase(null); }
        // The server must have recorded premium before any game is opened.
        Assert.True((bool)Server("auth/user/")["premium"]);
        return (app, partner);
    }

    /// <summary>Opens a premium game as the roulette's Play does for an award of that topic type.</summary>
    static void OpenAward(AppDriver app, string page, ActivityTypeEnum type)
    {
        ActivityTopicPremium topic = null;
        app.Run(async () =>
        {
            var topics = app.Resolve<IActivityTopicPremiumSources>();
            // Takes the first topic of the matching activity type, then loads its detail to get
            // the user activity.
            topic = await topics.Detail((await topics.Get()).First(t => t.Topic.ActivityType == type));
        });
        var parameters = new NavigationParameters { { "RoulettePage", true } };
        // Truth or Dare receives the whole topic as ObjectForDialog; every other game here
        // receives only UserActivityId.
        if (type == ActivityTypeEnum.ActivityTruthOrDare) parameters.Add("ObjectForDialog", topic);
        else parameters.Add("UserActivityId", topic.UserActivityId);
        Open(app, page, parameters);
    }

    /// <summary>
    /// as gives null when the stored answer is not a JSON object, such as JSON null before anything
    /// has been sent.
    /// </summary>
    static JObject Answer(int userActivityId) => Server($"user-activities/{userActivityId}/")["answer"] as JObject;

    /// <summary>Closes the information popups left on screen (the home page's notices, a game's message).</summary>
    static string Dismiss(AppDriver app)
    {
        var screen = app.Host.WaitIdle();
        // At most three taps, so a popup that keeps coming back cannot loop forever.
        for (var i = 0; i < 3 && screen.Contains("== InformationPopup"); i++) screen = app.Do("tap 1");
        return screen;
    }

    /// <summary>
    /// Wraps synchronous work, such as executing commands, in app.Run so it goes through the driver
    /// like the async steps.
    /// </summary>
    static void Run(AppDriver app, Action action) => app.Run(() => { action(); return Task.CompletedTask; });

    [Fact]
    public void Job21_SpinTheRoulette()
    {
        using var app = NewCouple(out _);
        Dismiss(app);
        if (app.Host.WaitIdle().Contains("== WalkthroughPage ==")) app.Do("tap 1");
        app.Tap("button: Roulette");
        Assert.Equal("RoulettePage", app.Page.GetType().Name);
        // The button's label is looked up with Translate, so the test follows the user's language.
        app.Tap(Translate.Text("RouletteOneThrowLeft"));
        var award = app.WaitFor("button: " + Translate.Text("BackToHome"));
        Assert.Contains("button: " + Translate.Text("Play"), award);
        // If the award is another spin, the counter goes back to 1; any other award leaves 0 after
        // the spin just used.
        var spinAgain = app.ViewModel<velvivan.ViewModels.Roulette.RoulettePageViewModel>().Award.ProductType == ProductTypeEnum.RouletteSpin;
        Assert.Equal(spinAgain ? 1 : 0, (int)Server("auth/user/")["spins_remaining"]);   // the seed's "One more spin" gives the spin back
        app.Tap("button: " + Translate.Text("BackToHome"));
        Assert.Equal("HomePage", app.Shown.GetType().Name);
    }

    [Fact]
    public void Job22_SendAFeelUAndTheReceiverSeesIt()
    {
        var (app, partner) = PremiumCouple();
        using var _ = app;
        Open(app, "FeelUListPage");
        var vm = app.ViewModel<FeelUListPageViewModel>();
        Assert.False(vm.IsSelectedOption);                       // Next stays disabled until an emotion is picked
        // The "Thank you" emotion is picked on the first step and kept to check the notification
        // later.
        var thanks = vm.FeelUActivity[0].Options.Single(o => o.Value == "Thank you");
        Run(app, () => vm.SelectedOptionCommand.Execute(thanks));
        Run(app, () => vm.NextPageCommand.Execute());
        // The second step takes its second option; the third NextPageCommand sends and leaves the
        // list page.
        Run(app, () => vm.SelectedOptionCommand.Execute(vm.FeelUActivity[1].Options[1]));
        Run(app, () => vm.NextPageCommand.Execute());
        Run(app, () => vm.NextPageCommand.Execute());
        Assert.NotEqual("FeelUListPage", app.Page.GetType().Name);

        Login(partner);
        // Read as the partner: the first notification in their list must point at the chosen
        // emotion.
        var sent = Server("user-in-app-notifications/")["results"].First();
        Assert.Equal(thanks.Id, (int)sent["instance_id"]);
        Assert.Equal("feelu_thank_you_2.gif", (string)sent["url"]);
        // The detail page is opened with the notification's id and url, as the receiver would open
        // it.
        Open(app, "FeelUDetailPage", new NavigationParameters { { "ObjectId", (int)sent["instance_id"] }, { "Url", (string)sent["url"] } });
        Assert.Contains("Thank you", app.Host.WaitIdle());
    }

    [Fact]
    public void Job23_TakeTheDare()
    {
        var (app, _) = PremiumCouple();
        using var __ = app;
        OpenAward(app, "ActivityTruthOrDarePage", ActivityTypeEnum.ActivityTruthOrDare);
        var screen = app.Host.WaitIdle();
        Assert.Contains("Truth", screen);
        app.Tap("Dare");
        Assert.Equal("DarePage", app.Page.GetType().Name);
        // The dare's user activity comes from DarePage's view model, and its answer is checked
        // after accepting.
        var dare = app.ViewModel<DarePageViewModel>().UserActivity.Id;
        app.Tap(Translate.Text("AcceptDare"));
        var after = Dismiss(app);
        // Accepting stores accepted as true and closes both the dare page and the truth-or-dare
        // page.
        Assert.True((bool)Answer(dare)["accepted"]);
        Assert.DoesNotContain("DarePage", after);
        Assert.DoesNotContain("ActivityTruthOrDarePage", after);
    }

    [Fact]
    public void Job24_PlaySpeedCallAndSeeTheMatch()
    {
        var (app, partner) = PremiumCouple();
        using var __ = app;
        Login(partner);                                            // the partner played first: Sea, Cat, Coffee
        // Reads the partner's user activity from that premium topic, then stores their three picks
        // on it.
        var theirs = (int)Server("activity-topics-premium/6/")["user_activity_id"];
        using (var http = new HttpClient())
        {
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", token);
            http.PatchAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + $"/api/user-activities/{theirs}/",
                new StringContent("{\"answer\":{\"selected_options\":[241,243,246]}}", System.Text.Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
        }
        // token is cleared, so the checks below read as the app's user again.
        token = null;
        app.Tap("button: Start!");                                // back Home
        app.Tap("button: Roulette");                              // the game opened from the roulette, as its Play does
        // OpenAward navigates from the roulette page, as Play would.
        OpenAward(app, "ActivitySpeedCallPage", ActivityTypeEnum.ActivitySpeedCall);
        var id = app.ViewModel<ActivitySpeedCallPageViewModel>().UserActivity.Id;
        app.Tap("button: " + Translate.Text("Start"));
        foreach (var pick in new[] { "Sea", "Dog", "Coffee" })
        {
            // Each pick is waited for before it is tapped, since the pairs appear one at a time
            // after the countdown.
            app.WaitFor(pick);                                    // after the 3-2-1 countdown, one pair at a time
            app.Tap(pick);
        }
        Assert.Contains(Translate.Text("ShowResults"), app.Host.WaitIdle());
        app.Tap("button: " + Translate.Text("ShowResults"));
        // The app's own picks are stored; two of them agree with the partner's and one differs.
        Assert.Equal(new[] { 241, 244, 246 }, Answer(id)["selected_options"].Select(x => (int)x));
        Assert.Equal("ActivitySpeedCallAnsweredPage", app.Page.GetType().Name);
        // Two of three picks agree, and the answered page is expected to show 66%.
        Assert.Contains("66%", app.Host.WaitIdle());
    }

    [Fact]
    public void Job25_SendACoupon()
    {
        var (app, _) = PremiumCouple();
        using var __ = app;
        OpenAward(app, "ActivitySelectRandomCouponPage", ActivityTypeEnum.ActivitySelectRandomCoupon);
        var vm = app.ViewModel<ActivitySelectRandomCouponPageViewModel>();
        var id = vm.UserActivity.Id;
        app.Tap("button: Next");                                  // nothing chosen: Next is disabled, nothing moves or is sent
        Assert.Equal(0, vm.Position);
        app.Tap("A massage");
        app.Tap("button: Next");
        app.Tap("button: Send");
        // Sending a chosen coupon shows no popup.
        Assert.DoesNotContain("== InformationPopup", app.Host.WaitIdle());
        var answer = Answer(id);
        Assert.Equal(212, (int)answer["selected_option"]);
        // The test accepts any of 1, 2 or 3 as the stored resource.
        Assert.Contains((int)answer["selected_option_resource"], new[] { 1, 2, 3 });
    }

    [Fact]
    public void Job26_PickWishesFlatAndByCategory()
    {
        var (app, _) = PremiumCouple();
        using var __ = app;
        OpenAward(app, "ActivitySelectMultiplePage", ActivityTypeEnum.ActivitySelectMultipleRandom);
        var vm = app.ViewModel<ActivitySelectMultiplePageViewModel>();
        var id = vm.UserActivity.Id;
        // Four options are selected where at most three are allowed, so the fourth brings up the
        // limit message.
        foreach (var option in vm.UserActivity.Activity.Options.Take(4).ToList())
            Run(app, () => vm.SelectedOptionCommand.Execute(option));
        Assert.Contains(string.Format(Translate.Text("YouCanOnlyMaximumOptions"), 3), app.Host.WaitIdle());
        app.Do("tap 1");
        // Sending goes through a preview page, whose own send command stores the answer.
        Run(app, () => vm.SendActivityCommand.Execute());
        Assert.Equal("ActivityMultipleCategorizedPreviewPage", app.Page.GetType().Name);
        Run(app, () => app.ViewModel<ActivityMultipleCategorizedPreviewPageViewModel>().SendActivityCommand.Execute());
        // Only the first three options are stored.
        Assert.Equal(new[] { 201, 202, 203 }, Answer(id)["selected_options"].Select(x => (int)x));

        OpenAward(app, "ActivitySelectMultipleCategorizedPage", ActivityTypeEnum.ActivitySelectMultipleCategorized);
        var byCategory = app.ViewModel<ActivitySelectMultipleCategorizedPageViewModel>();
        id = byCategory.UserActivity.Id;
        // One option per category page: the second on the first page, the first on the second; the
        // second Next leads to the preview.
        Run(app, () => byCategory.SelectedOptionCommand.Execute(byCategory.CurrentPageOption.Options[1]));
        Run(app, () => byCategory.NextPageCommand.Execute());
        Run(app, () => byCategory.SelectedOptionCommand.Execute(byCategory.CurrentPageOption.Options[0]));
        Run(app, () => byCategory.NextPageCommand.Execute());
        Assert.Equal("ActivityMultipleCategorizedPreviewPage", app.Page.GetType().Name);
        var preview = app.ViewModel<ActivityMultipleCategorizedPreviewPageViewModel>();
        var screen = app.Host.WaitIdle();
        Assert.Equal(2, preview.OptionsCategoriesSelected.Count);
        foreach (var group in preview.OptionsCategoriesSelected)
            Assert.Matches($"{group.Name}\n +• {group.Single().Name}\n", screen);
        Run(app, () => preview.SendActivityCommand.Execute());
        Dismiss(app);
        Assert.Equal(new[] { 222, 223 }, Answer(id)["selected_options"].Select(x => (int)x));
    }

    [Fact]
    public void Job27_PickOneOrWriteACustomOption()
    {
        var (app, _) = PremiumCouple();
        using var __ = app;
        OpenAward(app, "ActivitySelectRandomOrCreateCustomOptionPage", ActivityTypeEnum.ActivitySelectRandomOrCreateCustomOption);
        var vm = app.ViewModel<ActivitySelectRandomOrCreateCustomOptionPageViewModel>();
        var id = vm.UserActivity.Id;
        // The option with Id -1 is the one that takes custom text; sending it with no text is
        // refused.
        Run(app, () => vm.SelectedOptionCommand.Execute(vm.OptionsList.Single(o => o.Id == -1)));
        Run(app, () => vm.SendActivityCommand.Execute());
        Assert.Contains(Translate.Text("CannotSendActivity"), app.Host.WaitIdle());
        app.Do("tap 1");
        // A null answer shows nothing reached the server.
        Assert.Null(Answer(id));
        // Once text is given, the same send stores it as custom_option.
        Run(app, () => vm.Answer = "A picnic");
        Run(app, () => vm.SendActivityCommand.Execute());
        Dismiss(app);
        Assert.Equal("A picnic", (string)Answer(id)["custom_option"]);

        OpenAward(app, "ActivitySelectRandomPage", ActivityTypeEnum.ActivitySelectRandom);
        var pick = app.ViewModel<ActivitySelectRandomPageViewModel>();
        id = pick.UserActivity.Id;
        // The third option is tapped by its text, and the stored answer must carry its id.
        app.Tap(pick.UserActivity.Activity.Options[2].OptionText);
        app.Tap(Translate.Text("Send"));
        Dismiss(app);
        Assert.Equal(233, (int)Answer(id)["selected_option"]);
    }
}
