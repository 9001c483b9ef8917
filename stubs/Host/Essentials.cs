// Stand-in for the Android platform's Essentials: storage kept in a file, the network as this machine has it,
// and the outside apps (browser, mail, share sheet, clipboard, camera roll) reduced to lines on the screen.
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Host;

public sealed class Essentials : IPreferences, ISecureStorage, IConnectivity, IDeviceInfo, IAppInfo, IDeviceDisplay,
    IBrowser, ILauncher, IEmail, IShare, IClipboard, IMediaPicker, IFileSystem, IVibration
{
    readonly string _storeFile;
    readonly Dictionary<string, string> _store;
    readonly Func<string> _askPath;
    readonly Action<string> _say;

    public Essentials(string storeFile, bool offline, Action<string> say, Func<string> askPath)
    {
        _storeFile = storeFile;
        _store = File.Exists(storeFile)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(storeFile))
            : new Dictionary<string, string>();
        Offline = offline;
        _say = say;
        _askPath = askPath;
    }

    /// <summary>Installs every implementation through the setters Essentials keeps for each platform.</summary>
    public void Install()
    {
        Set(typeof(Preferences), "SetDefault", this);
        Set(typeof(SecureStorage), "SetDefault", this);
        Set(typeof(Connectivity), "SetCurrent", this);
        Set(typeof(DeviceInfo), "SetCurrent", this);
        Set(typeof(AppInfo), "SetCurrent", this);
        Set(typeof(DeviceDisplay), "SetCurrent", this);
        Set(typeof(Browser), "SetDefault", this);
        Set(typeof(Launcher), "SetDefault", this);
        Set(typeof(Email), "SetDefault", this);
        Set(typeof(Share), "SetDefault", this);
        Set(typeof(Clipboard), "SetDefault", this);
        Set(typeof(MediaPicker), "SetDefault", this);
        Set(typeof(FileSystem), "SetCurrent", this);
        Set(typeof(Vibration), "SetDefault", this);
    }

    static void Set(Type type, string setter, object value) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, new[] { value });

    /// <summary>
    /// Each change rewrites the whole JSON file at once, where MAUI on Android writes to
    /// SharedPreferences.
    /// </summary>
    void Save() => File.WriteAllText(_storeFile, JsonConvert.SerializeObject(_store));

    // Preferences and secure storage: one file, so a saved session outlives a restart.
    static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;
    public bool ContainsKey(string key, string sharedName = null) => _store.ContainsKey(Key(key, sharedName));
    public void Remove(string key, string sharedName = null) { _store.Remove(Key(key, sharedName)); Save(); }
    public void Clear(string sharedName = null)
    {
        foreach (var k in _store.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList()) _store.Remove(k);
        Save();
    }
    public void Set<T>(string key, T value, string sharedName = null)
    {
        // Every value is kept as an invariant-culture string and read back through
        // Convert.ChangeType, or DateTime.Parse for dates, where MAUI writes each preference to
        // the platform's store by its type.
        _store[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture);
        Save();
    }
    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        _store.TryGetValue(Key(key, sharedName), out var v)
            ? (T)(typeof(T) == typeof(DateTime) ? DateTime.Parse(v, CultureInfo.InvariantCulture) : Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture))
            : defaultValue;

    const string Secure = "secure";
    /// <summary>
    /// Secure values sit in the same JSON file under the "secure" shared name, where MAUI's
    /// SecureStorage encrypts them with a key from the Android keystore.
    /// </summary>
    public Task<string> GetAsync(string key) => Task.FromResult(_store.GetValueOrDefault(Key(key, Secure)));
    public Task SetAsync(string key, string value) { Set(key, value, Secure); return Task.CompletedTask; }
    public bool Remove(string key) { var had = ContainsKey(key, Secure); Remove(key, Secure); return had; }
    public void RemoveAll() => Clear(Secure);

    // Network: what this machine has, unless offline (at start, or switched while the app runs).
    bool _offline;
    public bool Offline
    {
        get => _offline;
        set
        {
            _offline = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }
    /// <summary>
    /// Online means only that some interface is up on this machine and offline was not chosen, and
    /// the profile is always reported as Ethernet, where MAUI reads Android's connectivity manager.
    /// </summary>
    public NetworkAccess NetworkAccess => !Offline && NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => Offline ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.Ethernet };
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    // The device: an Android phone.
    public string Model => "Host";
    public string Manufacturer => "Host";
    public string Name => "host";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    // The app.
    public string PackageName => "com.example.couples";
    string IAppInfo.Name => "Couples";
    string IAppInfo.VersionString => "1.0.0";
    Version IAppInfo.Version => new(1, 0, 0);
    public string BuildString => "1";
    public void ShowSettingsUI() => _say("settings: the app's system settings would open");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    // The screen: 1080 x 2340 at density 3.
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => new(1080, 2340, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

    // Outside apps: printed, not opened.
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { _say($"browser: {uri}"); return Task.FromResult(true); }
    /// <summary>
    /// Every address counts as openable, where MAUI asks Android whether an installed app can
    /// handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { _say($"launcher: {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { _say($"launcher: {request.File?.FullPath}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    public bool IsComposeSupported => true;
    public Task ComposeAsync(EmailMessage message)
    {
        _say($"email to {string.Join(", ", message?.To ?? new List<string>())}: {message?.Subject} {message?.Body}");
        return Task.CompletedTask;
    }
    public Task RequestAsync(ShareTextRequest request) { _say($"share: {request.Title} {request.Text} {request.Uri}"); return Task.CompletedTask; }
    public Task RequestAsync(ShareFileRequest request) { _say($"share file: {request.File?.FullPath}"); return Task.CompletedTask; }
    public Task RequestAsync(ShareMultipleFilesRequest request) { _say($"share files: {request.Files?.Count}"); return Task.CompletedTask; }
    string _clipboard;
    public Task SetTextAsync(string text) { _clipboard = text; _say($"clipboard: {text}"); ClipboardContentChanged?.Invoke(this, EventArgs.Empty); return Task.CompletedTask; }
    public Task<string> GetTextAsync() => Task.FromResult(_clipboard);
    public bool HasText => _clipboard != null;
    public event EventHandler<EventArgs> ClipboardContentChanged;

    // The camera roll: a file path the user types.
    public bool IsCaptureSupported => true;
    Task<FileResult> Pick(string what)
    {
        _say($"{what}: type the path of an image file (empty to cancel)");
        var path = _askPath()?.Trim();
        return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
    }
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick("gallery");
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Pick("camera");
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Pick("video gallery");
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Pick("video camera");
    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => new[] { await Pick("gallery") }.Where(f => f != null).ToList();
    public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => new[] { await Pick("video gallery") }.Where(f => f != null).ToList();

    // Files.
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "couples-host", "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "couples-host", "data")).FullName;
    /// <summary>
    /// The name is opened as a path from the working directory, where MAUI reads a file bundled in
    /// the app package.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(filename));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(filename));

    // Vibration: felt as a line.
    public bool IsSupported => true;
    public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
    public void Vibrate(TimeSpan duration) => _say($"vibrate {duration.TotalMilliseconds} ms");
    public void Cancel() { }
}
