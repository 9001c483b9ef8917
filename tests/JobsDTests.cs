using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using Xunit;
using Xunit.Abstractions;

namespace velvivan.Tests;

/// <summary>Section D: the roulette and the couple games it awards.</summary>
public class JobsDTests
{
    readonly ITestOutputHelper _out;
    public JobsDTests(ITestOutputHelper output) => _out = output;

    /// <summary>Two new users linked through the app (the second one enters the first one's code); the app restarts as the second one.</summary>
    static AppDriver NewCouple(int coupleState = 0)
    {
        var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            var first = $"d{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(first, "Secret123");
            await users.Login(first, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Ada" }, { "language", "en" } });
            var code = (await users.Get()).InvitationCode;
            var second = $"d{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(second, "Secret123");
            await users.Login(second, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", "Bo" }, { "language", "en" } });
            Assert.True(await users.LinkPartner(code, coupleState));
        });
        app.Restart();
        return app;
    }

    /// <summary>GET on the stand-in server as the app's logged-in user.</summary>
    static JObject Server(string path)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", LocalEnv.Instance.CurrentSession.Token);
        return JObject.Parse(http.GetStringAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path).GetAwaiter().GetResult());
    }

    /// <summary>The screen once it holds the text (timed animations and delays run off the UI queue).</summary>
    static string WaitFor(AppDriver app, string text, int seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            var screen = app.Host.WaitIdle();
            if (screen.Contains(text) || DateTime.UtcNow > until) return screen;
        }
    }

    /// <summary>Opens a page as the app's own navigation does from the page shown.</summary>
    static void Open(AppDriver app, string page, NavigationParameters parameters = null) =>
        app.Run(() => app.ViewModel<velvivan.ViewModels.ViewModelBase>().GetType().GetProperty("NavigationService",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!
            .GetValue(app.ViewModel<velvivan.ViewModels.ViewModelBase>()) is INavigationService nav
            ? nav.NavigateAsync(page, parameters ?? new NavigationParameters())
            : Task.CompletedTask);

    [Fact]
    public void Explore()
    {
        using var app = NewCouple();
        _out.WriteLine(app.Host.WaitIdle());
        app.Do("back");
        _out.WriteLine(app.Do($"tap {app.Target("Roulette")}"));
        var vm = app.ViewModel<velvivan.ViewModels.Roulette.RoulettePageViewModel>();
        _out.WriteLine($"user {vm.User?.Id} couple {vm.User?.IsCouple} spins {vm.User?.SpinsRemaining} busy {vm.IsBusy} en {vm.SpinButtonEnable}");
        _out.WriteLine(app.Do("tap 2"));
        _out.WriteLine($"user {vm.User?.Id} couple {vm.User?.IsCouple} spins {vm.User?.SpinsRemaining} busy {vm.IsBusy} en {vm.SpinButtonEnable} spin {vm.Spin}");
        _out.WriteLine(WaitFor(app, "InformationPopup"));
        _out.WriteLine(app.Do($"tap {app.Target("Play")}"));
        _out.WriteLine(WaitFor(app, "xx", 3));
    }
}
