using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace velvivan.Tests;

/// <summary>
/// The stand-in server for the whole run, and the app started the way the host starts it. The settings point
/// the app at the server before anything reads the addresses.
/// </summary>
public sealed class AppDriver : IDisposable
{
    static WebApplication server;
    readonly string store = Path.Combine(Path.GetTempPath(), "couples-tests", Guid.NewGuid() + ".json");

    [ModuleInitializer]
    internal static void PointAppAtServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        Environment.SetEnvironmentVariable("APP_SERVER_URL", url);
        Environment.SetEnvironmentVariable("HUBSPOT_URL", url);
    }

    public AppDriver(bool offline = false)
    {
        lock (store)
        {
            if (server == null)
            {
                server = ServerApp.Build(new[] { "--urls", Environment.GetEnvironmentVariable("APP_SERVER_URL") });
                server.StartAsync().GetAwaiter().GetResult();
            }
        }
        // A new app is a new process: nothing an earlier app or test left in memory carries over.
        LocalEnv.Instance.DynamicLinkParameters = null;
        LocalEnv.Instance.InvitationCode = null;
        Restart(offline);
    }

    public HostApp Host { get; private set; }

    /// <summary>What the outside apps were asked to open (browser, share sheet, clipboard …).</summary>
    public List<string> Said { get; } = new();

    /// <summary>The file path the user gives the media picker ("" cancels).</summary>
    public string PickedFile { get; set; } = "";

    /// <summary>Quits and starts the app again, with the storage it saved.</summary>
    public void Restart(bool offline = false)
    {
        Host?.Ui.Stop();
        Host = HostApp.Start(new HostOptions { StoreFile = store, Offline = offline, Say = Said.Add, Ask = () => PickedFile });
    }

    /// <summary>A user logged in through the app's own user source, then the app started again, as a returning user.</summary>
    public static AppDriver LoggedIn(string email, string password = "Secret123")
    {
        var driver = new AppDriver();
        driver.Run(() => driver.Resolve<IUserSource>().Login(email, password));
        driver.Restart();
        return driver;
    }

    public T Resolve<T>() => Host.Services.GetRequiredService<T>();

    /// <summary>Runs an action on the UI thread and waits until the app settles.</summary>
    public void Run(Func<Task> action)
    {
        Host.Ui.Run(action).GetAwaiter().GetResult();
        Host.WaitIdle();
    }

    /// <summary>Ends the app's session on the server, as a log-out elsewhere does, so the server refuses what the app sends next.</summary>
    public void EndSessionOnServer()
    {
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("Authorization", "Token " + LocalEnv.Instance.CurrentSession.Token);
        http.PostAsync(Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/auth/logout/", null).GetAwaiter().GetResult();
    }

    public Page Page => Host.CurrentPage;

    /// <summary>The first page of the window's navigation stack, under whatever was pushed on it.</summary>
    public Page Root => Host.Ui.Get(() => Host.Window.Page.Navigation.NavigationStack.FirstOrDefault() ?? Host.Window.Page);

    /// <summary>The page shown inside the tabs, where the page is the tabbed MainPage.</summary>
    public Page Shown => Host.Ui.Get(() => Page is TabbedPage tabs ? tabs.CurrentPage : Page);

    public T ViewModel<T>() => (T)Host.Ui.Get(() => Shown.BindingContext);

    /// <summary>A command of the text screen (tap N, type N text, back), then the screen once the app settles.</summary>
    public string Do(string command)
    {
        Host.WaitIdle();
        Host.Command(command);
        return Host.WaitIdle();
    }

    /// <summary>The screen once it holds the text (the app polls, delays and animates on its own), or as it is when the time is up.</summary>
    public string WaitFor(string text, int seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        var screen = Host.WaitIdle();
        for (; !screen.Contains(text) && DateTime.UtcNow < until; screen = Host.WaitIdle()) Thread.Sleep(100);
        return screen;
    }

    /// <summary>The number of the tappable line that holds the first line with the text below a tappable line, or of
    /// the tappable block that line sits in, once the screen shows the text (the app may still be loading or waiting).</summary>
    public int Target(string text)
    {
        var screen = WaitFor(text);
        string target = null;
        foreach (var line in screen.Split('\n').Select(l => l.TrimStart()))
        {
            if (line.StartsWith('[')) target = line[1..line.IndexOf(']')];
            if (target != null && line.Contains(text)) return int.Parse(target);
        }
        throw new InvalidOperationException($"No \"{text}\" on the screen:\n{screen}");
    }

    /// <summary>Taps the target that holds the text, then the screen once the app settles.</summary>
    public string Tap(string text) => Do($"tap {Target(text)}");

    public void Dispose()
    {
        Host.Ui.Run(() =>
        {
            LocalEnv.Instance.CurrentSession.Clear();
            LocalEnv.Instance.CacheManager.InvalidateAll();
        }).GetAwaiter().GetResult();
        Host.Ui.Stop();
    }
}
