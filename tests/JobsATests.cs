using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using velvivan.Constants.Enums;
using velvivan.Libraries.Session;
using velvivan.Models.Product;
using velvivan.Models.User;
using velvivan.Views;
using velvivan.Views.Home;
using velvivan.Views.LoginRegister;
using velvivan.Views.Me;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section A: access and account — sign up, log in, recover the password, complete the profile,
/// retry after no internet, log out, delete the account.</summary>
public class JobsATests
{
    const string Password = "Secret123";
    /// <summary>
    /// One client is reused by AsUser and Get across all tests.
    /// </summary>
    static readonly HttpClient Http = new();

    static string NewEmail(string name) => $"{name}-{Guid.NewGuid():N}@example.com";

    /// <summary>Types into the n-th input (1-based) of the screen.</summary>
    static string Type(AppDriver app, int nth, string text)
    {
        var screen = app.Host.WaitIdle();
        // Only tappable lines count, so for a screen whose inputs are "[3] input: Email" and "[5]
        // input: Password", nth 2 picks "[5]" and sends "type 5 text".
        var inputs = screen.Split('\n').Select(l => l.TrimStart())
            .Where(l => l.StartsWith('[') && (l.Contains("] input:") || l.Contains("] picker"))).ToList();
        // Fails with the whole screen in the message, so a wrong page shows at once.
        Assert.True(inputs.Count >= nth, $"no input {nth} on screen:\n{screen}");
        var line = inputs[nth - 1];
        return app.Do($"type {line[1..line.IndexOf(']')]} {text}");
    }

    /// <summary>Closes the information popup on top (its first tappable is the close mark).</summary>
    static void Dismiss(AppDriver app)
    {
        Assert.Contains("== InformationPopup", app.Host.WaitIdle());
        app.Do("tap 1");
    }

    /// <summary>Waits out the app's own delays (a 500 ms debounce), then the screen.</summary>
    static string Settle(AppDriver app)
    {
        // 800 ms clears the 500 ms debounce with some margin; the empty command is used only for
        // Do's wait and screen read.
        Thread.Sleep(800);
        return app.Do("");
    }

    /// <summary>A new account with a complete profile, made through the app's user source; the app restarted as it.</summary>
    static AppDriver NewUserLoggedIn(string name, out string email)
    {
        // A lambda cannot capture an out parameter, so the address is copied into a local that the
        // lambda below can use.
        var mail = email = NewEmail(name);
        var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(mail, Password);
            await users.Login(mail, Password, true);
            await users.Updated(new Dictionary<string, object> { { "first_name", name } });
        });
        // The restart makes the app read the stored session at start-up, as a returning user's app
        // would.
        app.Restart();
        // The first-run walkthrough over the tabs.
        if (app.Host.WaitIdle().Contains("== WalkthroughPage")) app.Tap("button: Start");
        return app;
    }

    /// <summary>Logs in at the server as the app does, then the response of GET path with that token.</summary>
    static async Task<(HttpStatusCode Status, JToken Body)> AsUser(string email, string path)
    {
        var url = Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/";
        var login = await Http.PostAsync(url + "auth/login/", new StringContent(
            new JObject { ["email"] = email, ["password"] = Password }.ToString(), Encoding.UTF8, "application/json"));
        // A failed login returns the login's own status with no body; DeleteAccount counts on
        // this, since a deleted account's login is what yields BadRequest.
        if (!login.IsSuccessStatusCode) return (login.StatusCode, null);
        // The login response's "key" is the token that later requests send.
        var key = (string)JObject.Parse(await login.Content.ReadAsStringAsync())["key"];
        return await Get(path, key);
    }

    static async Task<(HttpStatusCode Status, JToken Body)> Get(string path, string key)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path);
        // Sent as "Token KEY"; the server's UserByToken takes the part after the space and answers
        // 401 for an unknown key.
        request.Headers.Authorization = new AuthenticationHeaderValue("Token", key);
        var response = await Http.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        // An empty response body gives a null Body rather than a parse error.
        return (response.StatusCode, string.IsNullOrEmpty(text) ? null : JToken.Parse(text));
    }

    [Fact]
    public async Task SignUpWithEmailAndPassword()
    {
        using var app = new AppDriver();
        var email = NewEmail("signup");
        app.Tap("button: Create your account");
        app.Tap("Continue with email");
        Assert.IsType<RegisterPage>(app.Page);
        Type(app, 1, email);
        Type(app, 2, Password);
        Type(app, 3, Password);
        app.Tap("button: Sign up");

        Assert.IsType<CreatedAccountPage>(app.Page);
        // Logging in with the same password proves the server holds the new account.
        var (status, user) = await AsUser(email, "auth/user/");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(email, (string)user["email"]);
    }

    [Fact]
    public async Task LogInWithEmailAndPassword()
    {
        var email = NewEmail("login");
        using var app = new AppDriver();
        // The account is registered but not logged in, so the app still opens on its welcome
        // screen.
        app.Run(() => app.Resolve<IUserSource>().RegisterUser(email, Password));
        app.Tap("button: Sign in");
        app.Tap("Continue with email");
        Assert.IsType<LoginPage>(app.Page);
        Type(app, 1, email);
        Type(app, 2, "Wrong-" + Password);
        var screen = app.Tap("button: Sign in");
        Assert.Contains("Wrong email or password", screen);
        Assert.IsType<LoginPage>(app.Page);
        // A refused login must leave no token behind.
        Assert.True(string.IsNullOrEmpty(LocalEnv.Instance.CurrentSession.Token));

        Dismiss(app);
        // Only the password is retyped, because the email stays in input 1 while the LoginPage is
        // still shown.
        Type(app, 2, Password);
        app.Tap("button: Sign in");
        // Root is checked rather than Page, since pages may already be pushed over MainPage.
        Assert.IsType<MainPage>(app.Root);
        var key = LocalEnv.Instance.CurrentSession.Token;
        var (status, user) = await Get("auth/user/", key);
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(email, (string)user["email"]);
    }

    [Fact]
    public void RecoverPassword()
    {
        using var app = new AppDriver();
        app.Tap("button: Sign in");
        app.Tap("Continue with email");
        app.Tap("Recover password");
        Assert.IsType<RecoverPasswordPage>(app.Page);
        Type(app, 1, "ana@example.com");
        var screen = app.Tap("button: Send");
        Assert.Contains("Email sent", screen);
        Assert.Contains("button: Didn't get the email?", screen);
    }

    [Fact]
    public async Task CompleteProfileAfterSignUp()
    {
        var email = NewEmail("profile");
        using var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(email, Password);
            // Logged in without a first name, so the restart lands on the profile steps instead of
            // the tabs.
            await users.Login(email, Password, true);
        });
        app.Restart();
        Assert.IsType<RegisterUpdateProfilePage>(app.Root);

        Type(app, 1, "Zia");
        // The name is only taken after the debounce, so Continue must wait for it.
        Settle(app);
        app.Tap("button: Continue");
        app.Tap("button: Continue");              // the avatar is optional
        Type(app, 1, "1990");
        Settle(app);
        app.Tap("button: Continue");
        app.Tap("Female");
        app.Tap("button: Continue");
        app.Tap("I don't have a partner");        // no partner (-1)
        app.Tap("button: Done!");

        Assert.IsType<MainPage>(app.Root);
        var (_, user) = await AsUser(email, "auth/user/");
        Assert.Equal("Zia", (string)user["first_name"]);
        // Newtonsoft converts the date string when it is cast to DateTime; only the year typed is
        // compared.
        Assert.Equal(1990, ((DateTime)user["date_of_birth"]).Year);
        // Tapping "Female" is expected to be stored as gender 1.
        Assert.Equal(1, (int)user["gender"]);
        Assert.True((bool)user["is_send_notifications"]);
        Assert.Equal(JTokenType.Null, user["couple_state"].Type);
    }

    [Fact]
    public void RetryAfterNoInternet()
    {
        using var app = NewUserLoggedIn("Noa", out _);
        // The saved session is kept, but the app starts with no network.
        app.Restart(offline: true);
        Assert.IsType<NoInternetConnectionPage>(app.Page);
        // While still offline, Try again must leave the app on the same page.
        Assert.Contains("No internet connection", app.Tap("button: Try again"));
        Assert.IsType<NoInternetConnectionPage>(app.Page);
        // A text-screen command that brings the network back for the next retry.
        app.Do("online");
        app.Tap("button: Try again");
        Assert.IsType<MainPage>(app.Root);
    }

    [Fact]
    public async Task LogOut()
    {
        using var app = NewUserLoggedIn("Leo", out _);
        // The token is read before logging out, because logging out empties it.
        var key = LocalEnv.Instance.CurrentSession.Token;
        app.Tap("tab: Me");
        app.Tap("button: Log out");

        Assert.IsType<WelcomePage>(app.Page);
        Assert.True(string.IsNullOrEmpty(LocalEnv.Instance.CurrentSession.Token));
        // The old token must now be refused by the server, not merely forgotten by the app.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get("auth/user/", key)).Status);
    }

    [Fact]
    public void ProductsAskedForWithoutASiteAreTheWholeListAfterTheStoresSite()
    {
        using var app = AppDriver.LoggedIn("ana@example.com");
        // The store's products (site 0) are subscriptions; the whole list, which the unsubscribe form asks for, holds the roulette's too.
        app.Run(async () =>
        {
            Assert.All(await app.Resolve<IProductSource>().Get(0, true), p => Assert.Equal(ProductTypeEnum.Subscription, p.ProductType));
            Assert.Contains(await app.Resolve<IProductSource>().Get(), p => p.ProductType != ProductTypeEnum.Subscription);
        });
    }

    [Fact]
    public async Task DeleteAccount()
    {
        using var app = NewUserLoggedIn("Dee", out var email);
        app.Tap("tab: Me");
        app.Tap("button: Delete account");
        Assert.IsType<UnsubscribeFormPage>(app.Page);
        app.Tap("radio ( ) No");
        // The form's first input is typed here, after the radio choice.
        Type(app, 1, "0");
        var confirm = app.Tap("button: Send");
        // Cancel keeps the account.
        Assert.Contains("button: Cancel", confirm);
        app.Tap("button: Cancel");
        Assert.IsType<UnsubscribeFormPage>(app.Page);
        // The account must still exist on the server after Cancel.
        Assert.Equal(HttpStatusCode.OK, (await AsUser(email, "auth/user/")).Status);

        // Send opens the confirmation again, this time to be accepted.
        app.Tap("button: Send");
        Assert.Contains("Your account has been deleted", app.Tap("button: Yes, delete my account"));
        app.Tap("button: Ok");
        Assert.IsType<WelcomePage>(app.Page);
        // BadRequest comes from the failed login in AsUser, since the deleted account can no
        // longer log in.
        Assert.Equal(HttpStatusCode.BadRequest, (await AsUser(email, "auth/user/")).Status);
    }
}
