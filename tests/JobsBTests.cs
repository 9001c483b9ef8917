/*
 * End-to-end tests of the couple features, run through AppDriver against the server whose base URL
 * is in APP_SERVER_URL. NewUser and NewCouple create accounts through the app's IUserSource, and
 * each one logs in as the user it creates, so in NewCouple the second user links with the first
 * one's invitation code. OnUsTab restarts the app, taps through the walkthrough and notice screens
 * until neither is shown, then selects the Us tab. Server reads the server's JSON directly with
 * the session token, so each test can check both the screen text AppDriver returns and the stored
 * state.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section B: the couple — linking, passing to stable, couple details, unlinking, the partner's avatar.</summary>
public class JobsBTests
{
    /// <summary>Registers a new user with a complete profile through the app's user source; returns its invitation code.</summary>
    static string NewUser(AppDriver app, string name)
    {
        string code = null;
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            // A new GUID in the address makes each registration unique.
            var email = $"b{Guid.NewGuid():N}@example.com";
            await users.RegisterUser(email, "Secret123");
            await users.Login(email, "Secret123");
            await users.Updated(new Dictionary<string, object> { { "first_name", name }, { "language", "en" } });
            code = (await users.Get()).InvitationCode;
        });
        return code;
    }

    /// <summary>Ada and Bo, new users linked through the app's user source (Bo enters Ada's code) in the state given; the app is Bo's.</summary>
    static void NewCouple(AppDriver app, int state)
    {
        var code = NewUser(app, "Ada");
        NewUser(app, "Bo");
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            Assert.True(await users.LinkPartner(code, state));
            // The cached user is dropped and fetched again, so the app's copy includes the new
            // link.
            users.InvalidateUser();
            await users.Get();
        });
    }

    /// <summary>The app restarted as the user, past the first-run walkthrough and notices, on the Us tab.</summary>
    static string OnUsTab(AppDriver app)
    {
        app.Restart();
        // WaitIdle returns the screen text; the first button is tapped until neither the
        // walkthrough nor an information popup appears in it.
        for (var s = app.Host.WaitIdle(); s.Contains("== WalkthroughPage") || s.Contains("== InformationPopup"); s = app.Host.WaitIdle())
            app.Tap("button:");
        var main = (TabbedPage)app.Root;
        // Index 3 is the Us tab; the switch goes through app.Run like other changes to the UI.
        app.Run(() => { main.CurrentPage = main.Children[3]; return Task.CompletedTask; });
        return app.Host.WaitIdle();
    }

    /// <summary>GET on the stand-in server as the app's logged-in user.</summary>
    static JObject Server(string path)
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", LocalEnv.Instance.CurrentSession.Token);
        // Blocks on the async GET so the tests stay synchronous; the path is appended after
        // "/api/".
        return JObject.Parse(http.GetStringAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path).GetAwaiter().GetResult());
    }

    [Fact]
    public void Job09_LinkingWithThePartnersCode()
    {
        using var app = new AppDriver();
        var adaCode = NewUser(app, "Ada");
        var boCode = NewUser(app, "Bo");
        OnUsTab(app);
        app.Tap("Link partner");
        app.Tap("We are a stable couple");

        // Tapping the user's own code copies it, as the clipboard line in Said shows.
        app.Tap(boCode);
        app.Tap("Share");
        Assert.Contains($"clipboard: {boCode}", app.Said);
        Assert.Contains(app.Said, s => s.StartsWith("share:") && s.Contains(boCode));

        // The code field's Done key links as the button does.
        Assert.Contains("Wrong invitation code", app.Do($"type {app.Target("input:")} WRONG123"));
        // The couple stays null after a wrong code, so nothing was linked.
        Assert.Equal(JTokenType.Null, Server("auth/user")["couple"].Type);

        Assert.Contains("You are now linked with Ada", app.Do($"type {app.Target("input:")} {adaCode}"));
        var user = Server("auth/user");
        Assert.Equal("Ada", (string)user["couple_info"]["first_name"]);
        // Couple state 0 matches the stable choice tapped above; Job10 expects the same value
        // after moving on from state 1.
        Assert.Equal(0, (int)user["couple_detail"]["couple_state"]);

        var us = app.Tap("Go home");
        Assert.StartsWith("== MainPage", us);
        Assert.Contains("Ada", us);
    }

    [Fact]
    public void Job10_MovingFromDatingToStable()
    {
        using var app = new AppDriver();
        NewCouple(app, 1);
        OnUsTab(app);
        app.Tap("Move to stable phase");
        Assert.Equal("PassStablePage", app.Page.GetType().Name);
        // While offline, the second button must report no connection; the first button is then
        // tapped before going back online.
        app.Do("offline");
        Assert.Contains("No internet connection", app.Do("tap 2"));
        app.Do("tap 1");
        app.Do("online");

        Assert.Contains("Your progress is kept", app.Do("tap 2"));
        // The pass stores state 0 on the server, where NewCouple started the couple at 1.
        Assert.Equal(0, (int)Server("auth/user")["couple_detail"]["couple_state"]);

        var us = app.Do("tap 2");
        Assert.StartsWith("== MainPage", us);
        Assert.DoesNotContain("Move to stable phase", us);
    }

    [Fact]
    public void Job11_EditingTheCoupleDetails()
    {
        using var app = new AppDriver();
        NewCouple(app, 0);
        OnUsTab(app);
        Assert.Contains("Save (disabled)", app.Tap("Relationship data"));

        // Fields are set by position: field 4 holds the living arrangement (stored as 2) and field
        // 5 the number of children.
        app.Do("type 4 2");
        app.Do("type 5 1");
        // The children set back as they were: the living arrangement still waits to be saved.
        Assert.DoesNotContain("Save (disabled)", app.Do("type 5 0"));
        Assert.StartsWith("== MainPage", app.Tap("Save"));
        var couple = Server("auth/user")["couple_detail"];
        Assert.Equal(2, (int)couple["couple_coexistence_type"]);
        Assert.Equal(0, (int)couple["number_of_children"]);
    }

    [Fact]
    public void Job12_UnlinkingThePartner()
    {
        using var app = new AppDriver();
        NewCouple(app, 0);
        OnUsTab(app);
        app.Tap("Relationship data");

        Assert.Contains("Do you want to unlink Ada?", app.Tap("Unlink Ada"));
        app.Tap("No, keep");
        // Answering No leaves the couple in place on the server.
        Assert.NotEqual(JTokenType.Null, Server("auth/user")["couple"].Type);

        app.Tap("Unlink Ada");
        var us = app.Tap("Yes, unlink");
        Assert.StartsWith("== MainPage", us);
        Assert.Contains("Link partner", us);
        // The confirmed unlink clears the couple on the server and brings the link prompt back on
        // the Us tab.
        Assert.Equal(JTokenType.Null, Server("auth/user")["couple"].Type);
    }

    [Fact]
    public void Job13_ChangingThePartnersAvatar()
    {
        using var app = new AppDriver();
        NewCouple(app, 0);
        OnUsTab(app);
        var photo = Path.Combine(Path.GetTempPath(), $"partner-{Guid.NewGuid():N}.png");
        // Arbitrary bytes in a uniquely named temp file, compared byte for byte with what the
        // server serves back.
        File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 4, 5, 6 });
        // The gallery picker returns this file during the test.
        app.PickedFile = photo;

        app.Tap("Bo");
        var us = app.Tap("Choose from gallery");
        // The couple id comes from the user record; the couple record then gives the avatar's URL.
        var couple = Server($"couples/{(int)Server("auth/user")["couple"]}/");
        using var http = new HttpClient();
        Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync((string)couple["couple_avatar"]).GetAwaiter().GetResult());
        // The Us screen then shows that same URL as its image.
        Assert.Contains($"image: {couple["couple_avatar"]}", us);
    }
}
