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
    static void Log(string s) => File.AppendAllText("/work/tmp/jobsB/trace.txt", s + "\n");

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

    /// <summary>Two new users linked through the app's user source (the second enters the first one's code), in the state given.</summary>
    static void NewCouple(AppDriver app, int state)
    {
        var code = NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Ada");
        NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Bo");
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            Assert.True(await users.LinkPartner(code, state));
            users.InvalidateUser();
            await users.Get();
        });
    }

    [Fact]
    public void Explore2()
    {
        using var app = new AppDriver();
        NewCouple(app, 1);
        OnTab(app, 3);
        var sc = app.Host.WaitIdle();
        Log(sc);
        Log(sc = app.Do("tap " + Button(sc, "Move to stable")));
        Log(sc = app.Do("tap 2"));
        Log(sc = app.Do("tap 2"));
        Log(sc = app.Do("tap " + Button(sc, "Relationship")));
        Log(sc = app.Do("type 4 2"));
        Log(sc = app.Do("type 5 1"));
        Log(sc = app.Do("tap 6"));
        var img = Path.Combine(Path.GetTempPath(), "jobsb-partner.png");
        File.WriteAllBytes(img, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
        app.PickedFile = img;
        Log(sc = app.Do("tap 6"));
        Log(sc = app.Do("tap " + Button(sc, "")));
        Log(sc = app.Do("tap " + Button(sc, "Relationship")));
        Log(sc = app.Do("tap 7"));
        Log(sc = app.Do("tap " + Button(sc, "")));
    }

    [Fact]
    public void Explore()
    {
        using var app = new AppDriver();
        var code = NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Ada");
        NewUser(app, $"b{Guid.NewGuid():N}@example.com", "Bo");
        OnTab(app, 3);
        var sc = app.Host.WaitIdle();
        Log(sc = app.Do("tap " + 13));
        Log(sc = app.Do("tap 2"));
        Log(sc = app.Do("tap 4"));
        Log(sc = app.Do("tap 5"));
        Log(string.Join("\n", app.Said));
        Log(sc = app.Do("type 3 " + code));
        Log(sc = app.Do("tap 2"));
        Log(sc = app.Do("tap 1"));
    }
}
