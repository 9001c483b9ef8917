// Stand-in for the Android platform's start: MainApplication and MainActivity reduced to what the app needs here.
using System.Reflection;
using CommunityToolkit.Maui.Views;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Prism.Navigation;
using velvivan.Libraries.Services.AppPermissions;

namespace Host;

public sealed class HostOptions
{
    /// <summary>The file that keeps Preferences and SecureStorage between starts.</summary>
    public string StoreFile { get; set; } = Path.Combine(Path.GetTempPath(), "couples-host", "storage.json");
    public bool Offline { get; set; }
    /// <summary>A deep link the app is launched with, as the launcher's intent would carry it.</summary>
    public string Link { get; set; }
    public Action<string> Say { get; set; } = Console.WriteLine;
    public Func<string> Ask { get; set; } = Console.ReadLine;
}

public sealed class HostApp : IPlatformApplication
{
    public UiThread Ui { get; } = new();
    public Screen Screen { get; } = new();
    public Essentials Essentials { get; private set; }
    public MauiApp MauiApp { get; private set; }
    public Window Window { get; private set; }
    public IServiceProvider Services => MauiApp.Services;
    public IApplication Application => MauiApp.Services.GetRequiredService<IApplication>();

    /// <summary>Starts the app as MainApplication and MainActivity do: platform first, then CreateMauiApp and the window.</summary>
    public static HostApp Start(HostOptions options)
    {
        var host = new HostApp();
        // A fresh start shows no popups or alerts: those an app started earlier in this process left open are dropped, unanswered.
        ((System.Collections.IList)typeof(PopupExtensions).GetField("openPopups", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
        ((System.Collections.IList)typeof(UserDialogs).GetField("alerts", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(UserDialogs.Instance)!).Clear();
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(options.StoreFile))!);
        AppContext.SetData("Azure.Communication.StoreFile", Path.ChangeExtension(Path.GetFullPath(options.StoreFile), ".chat.json"));
        host.Essentials = new Essentials(options.StoreFile, options.Offline, options.Say, options.Ask);
        host.Essentials.Install();
        DependencyService.Register<IFontNamedSizeService, NamedSizes>();
        DispatcherProvider.SetCurrent(host.Ui);
        host.Ui.Run(() =>
        {
            // The user answers the permission prompts with Allow.
            Prism.Ioc.PrismAppBuilder.PlatformTypes = registry => registry.Register<IPermissionsService, AllowedPermissions>();
            host.MauiApp = velvivan.MauiProgram.CreateMauiApp();
            IPlatformApplication.Current = host;
            // The stand-in handlers hand their MauiContext down, so animations find the app's animation manager,
            // also on a popup that animates before it has a parent.
            ((Application)host.Application).Handler = new ContextHandler<IApplication>(host.MauiApp.Services);
            host.Window = (Window)host.Application.CreateWindow(new ActivationState(new MauiContext(host.MauiApp.Services)));
            host.Window.Handler = new ContextHandler<IWindow>(host.MauiApp.Services);
            ((IWindow)host.Window).Created();
            ((IWindow)host.Window).Activated();
            // MainActivity hands the link it was launched with on once the window exists.
            if (options.Link != null) velvivan.Services.DynamicLinkService.HandleDynamicLink(options.Link);
        }).GetAwaiter().GetResult();
        host.WaitIdle();
        return host;
    }

    /// <summary>Waits until the UI thread has nothing left to do and the screen stops changing.</summary>
    public string WaitIdle(int timeoutMs = 15000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        string last = null;
        while (true)
        {
            Thread.Sleep(150);
            if (!Ui.IsIdle && DateTime.UtcNow < until) continue;
            var now = Ui.Get(() => Screen.Render(Window));
            if (now == last || DateTime.UtcNow > until) return now;
            last = now;
        }
    }

    public Page CurrentPage => Ui.Get(() => Screen.TopPage(Window.Page));

    /// <summary>The application's or window's handler: no platform view, only the context its elements find.</summary>
    sealed class ContextHandler<T> : Microsoft.Maui.Handlers.ElementHandler<T, object> where T : class, IElement
    {
        public ContextHandler(IServiceProvider services) : base(new PropertyMapper<T, ContextHandler<T>>()) => SetMauiContext(new MauiContext(services));
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>Android's sizes for the named font sizes XAML uses.</summary>
    sealed class NamedSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Header => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16, NamedSize.Title => 24, NamedSize.Caption => 12, _ => 14,
        };
    }

    /// <summary>The back button: as Prism's NavigationPage does, through the shown page's own navigation service.</summary>
    Task Back()
    {
        if (UserDialogs.Instance.CurrentAlert is { } alert) { alert.Dismiss(); return Task.CompletedTask; }
        if (PopupExtensions.OpenPopups.LastOrDefault() is { } popup)
            return popup.CanBeDismissedByTappingOutsideOfPopup ? popup.CloseAsync() : Task.CompletedTask;
        var viewModel = Screen.TopPage(Window.Page)?.BindingContext;
        var navigation = viewModel?.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(p => p.PropertyType == typeof(INavigationService))?.GetValue(viewModel) as INavigationService;
        if (navigation != null) return navigation.GoBackAsync();
        Window.Page?.SendBackButtonPressed();
        return Task.CompletedTask;
    }

    /// <summary>Runs one command of the text screen; false for quit.</summary>
    public bool Command(string line)
    {
        var words = (line ?? "quit").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "quit": return false;
            case "tap": Ui.Run(() => Screen.Tap(int.Parse(words[1]))).GetAwaiter().GetResult(); break;
            case "type": Ui.Run(() => Screen.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : "")).GetAwaiter().GetResult(); break;
            case "back": Ui.Run(Back).GetAwaiter().GetResult(); break;
            case "swipe": Ui.Run(() => Screen.Swipe(words[1] == "left" ? -200 : 200)).GetAwaiter().GetResult(); break;
            case "offline" or "online": Ui.Run(() => Essentials.Offline = words[0] == "offline").GetAwaiter().GetResult(); break;
            default: Console.WriteLine("commands: tap N | type N text | swipe left|right | offline | online | back | quit"); break;
        }
        return true;
    }
}
