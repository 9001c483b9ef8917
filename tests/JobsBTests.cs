using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using Xunit;
using Xunit.Abstractions;

namespace velvivan.Tests;

/// <summary>Section B: the couple — linking, passing to stable, couple details, unlinking, the partner's avatar.</summary>
public class JobsBTests
{
    readonly ITestOutputHelper _out;
    public JobsBTests(ITestOutputHelper output) => _out = output;

    /// <summary>Registers a new user with a complete profile through the app's user source; returns its invitation code.</summary>
    static string NewUser(AppDriver app, string email, string name)
    {
        string code = null;
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(email, "Secret123");
            await users.Login(email, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", name }, { "language", "en" } });
            code = (await users.Get()).InvitationCode;
        });
        return code;
    }

    /// <summary>The app restarted as the user, past the first-run walkthrough, on the tab given.</summary>
    static void OnTab(AppDriver app, int tab)
    {
        app.Restart();
        for (var s = app.Host.WaitIdle(); s.Contains("== WalkthroughPage") || s.Contains("== InformationPopup"); s = app.Host.WaitIdle())
            app.Do("tap " + Button(s, ""));
        var main = (TabbedPage)app.Root;
        app.Run(() => { main.CurrentPage = main.Children[tab]; return Task.CompletedTask; });
    }

    /// <summary>The number of the tappable line that holds a button with the text.</summary>
    static int Button(string screen, string text)
    {
        var lines = screen.Split('\n');
        var i = Array.FindIndex(lines, l => l.Contains("button: " + text));
        while (!lines[i].TrimStart().StartsWith('[')) i--;
        var l = lines[i].TrimStart();
        return int.Parse(l[1..l.IndexOf(']')]);
    }

    [Fact]
    public void Explore()
    {
        using var app = new AppDriver();
        var code = NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Ada");
        NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Bo");
        OnTab(app, 3);
        var sc = app.Host.WaitIdle();
        var vm = app.ViewModel<velvivan.ViewModels.Home.UsPageViewModel>();
        app.Run(() => {
            var t = ((IVisualTreeElement)app.Shown).GetVisualTreeDescendants().OfType<velvivan.Views.Templates.Stable.DatingTemplate>().First();
            _out.WriteLine($"stable={t.StableCommand == vm.GoToStableCommand} link={t.StableCommand == vm.LinkPartnerCommand} vmlink={vm.LinkPartnerCommand==vm.GoToStableCommand} {t.ButtonText}");
            return Task.CompletedTask; });
        _out.WriteLine(sc = app.Do("tap " + 13));
        _out.WriteLine(sc = app.Do("tap 2"));
        _out.WriteLine(sc = app.Do("tap " + Button(sc, "Copy")));
    }
}
