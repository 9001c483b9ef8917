using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using velvivan.Controls.SwipeCardsView;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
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

    static AppDriver NewUsers(bool couple, out string first, int coupleState = 1)
    {
        var app = new AppDriver();
        var emails = new List<string>();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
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
        app.Restart();
        first = emails[0];
        return app;
    }

    static string Token => LocalEnv.Instance.CurrentSession.Token;

    /// <summary>A request to the stand-in server with a user's token.</summary>
    static JToken Server(string path, string token = null, HttpMethod method = null, string body = null)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", token ?? Token);
        var request = new HttpRequestMessage(method ?? HttpMethod.Get, Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path);
        if (body != null) request.Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
        var text = http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
    }

    /// <summary>The screen once it holds the text (delays run off the UI queue).</summary>
    static string WaitFor(AppDriver app, string text, int seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            var screen = app.Host.WaitIdle();
            if (screen.Contains(text) || DateTime.UtcNow > until) return screen;
        }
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
            stack.CurrentItem = stack.ItemsSource.Cast<CardModel>().First(x => x.Title == title);
            return Task.CompletedTask;
        });
        return app.Host.WaitIdle();
    }

    [Fact]
    public void Explore()
    {
        using var app = NewUsers(true, out var ada);
        var adaToken = LoginToken(ada);
        app.Do("tap 1");
        app.Do($"tap {app.Target("Cards")}");
        var card = app.ViewModel<velvivan.ViewModels.Card.CardsPageViewModel>().Cards.First(x => x.Title == "Share a smile");
        Server($"user-activities/{card.CoupleUserActivity.Id}/", adaToken, HttpMethod.Patch, "{\"answer\":{\"response\":\"Ada's smile\"}}");
        app.Do("back");
        app.Do($"tap {app.Target("Cards")}");
        _out.WriteLine(Show(app, "Share a smile"));
        _out.WriteLine(Show(app, "How you talk"));
        _out.WriteLine(app.Do("tap 2"));
    }
}
