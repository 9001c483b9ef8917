using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using Xunit;
using Xunit.Abstractions;

namespace velvivan.Tests;

/// <summary>Section G: notifications, the assistant, purchases and the Me tab's settings.</summary>
public class JobsGTests
{
    static readonly HttpClient Http = new();
    readonly ITestOutputHelper _out;
    public JobsGTests(ITestOutputHelper output) => _out = output;

    /// <summary>A new user with a complete profile, logged in through the app and started again on the tabs.</summary>
    static AppDriver NewUser(string name = "Tess", Dictionary<string, object> more = null)
    {
        var email = $"g{Guid.NewGuid():N}@example.com";
        var app = new AppDriver();
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(email, "Secret123");
            await users.Login(email, "Secret123");
            var fields = new Dictionary<string, object> { { "first_name", name }, { "language", "en" } };
            foreach (var (key, value) in more ?? new()) fields[key] = value;
            await users.Updated(fields);
        });
        app.Restart();
        return app;
    }

    /// <summary>A request to the server as the user whose token is given (default: the app's session).</summary>
    static JToken Call(HttpMethod method, string path, object body = null, string token = null)
    {
        var request = new HttpRequestMessage(method, Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path);
        request.Headers.Authorization = new AuthenticationHeaderValue("Token", token ?? LocalEnv.Instance.CurrentSession.Token);
        if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        var response = Http.Send(request);
        var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
    }

    static JObject ServerUser() => (JObject)Call(HttpMethod.Get, "auth/user/");

    /// <summary>Closes the first-run walkthrough and opens the Me tab.</summary>
    static string OpenMe(AppDriver app)
    {
        app.Do("back");
        return app.Do($"tap {app.Target("tab: Me")}");
    }

    /// <summary>The number of the tappable block that holds the first line with the text.</summary>
    static int TargetOf(AppDriver app, string text)
    {
        var lines = app.Host.WaitIdle().Split('\n');
        var at = Array.FindIndex(lines, l => l.Contains(text));
        var line = lines.Take(at + 1).Last(l => l.TrimStart().StartsWith('[')).TrimStart();
        return int.Parse(line[1..line.IndexOf(']')]);
    }

    [Fact]
    public void Explore()
    {
        System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Console.Out));
        using var app = NewUser("Ida");
        OpenMe(app);
        Console.WriteLine("=====LANG");
        var vm = app.ViewModel<object>();
        var nav = (Prism.Navigation.INavigationService)vm.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).First(p => p.PropertyType == typeof(Prism.Navigation.INavigationService)).GetValue(vm);
        app.Run(async () => { var r = await nav.NavigateAsync("SelectLanguagePage"); Console.WriteLine("RESULT " + r.Success + " " + r.Exception); });
        _out.WriteLine(app.Do($"tap {TargetOf(app, "Language")}"));
    }
}
