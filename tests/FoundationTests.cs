/*
 * Covers the app's shared foundations: the cache behind CacheItemController, the persisted
 * UserSession, Translate text lookup, and how RestUtils and RestApi handle HTTP statuses from a
 * local listener. MemoryPreferences replaces Preferences.Default through reflection on its
 * non-public static SetDefault, and each FoundationTests instance installs it in its constructor,
 * so everything written through Preferences lands in one process-wide dictionary. That dictionary
 * and LocalEnv.Instance are shared by all the tests, so the collection turns off parallel runs,
 * and tests that change the session reset it in finally blocks. TinyServer gives each HTTP test a
 * fresh loopback URL that answers with one fixed status and body.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Maui.Storage;
using velvivan.Libraries.Cache;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Libraries.Session.SessionModels;
using velvivan.Models.User;
using Xunit;

namespace velvivan.Tests;

/// <summary>
/// All of these share LocalEnv.Instance and the installed Preferences, so they run one at a time.
/// </summary>
[CollectionDefinition(nameof(FoundationTests), DisableParallelization = true)]
public class FoundationCollection;

/// <summary>
/// Preferences kept in a dictionary, installed as Preferences.Default the way the host installs
/// its file-backed ones.
/// </summary>
public class MemoryPreferences : IPreferences
{
    /// <summary>
    /// Static, so only the first Install call sets the default; later calls return the same
    /// instance, and its values outlive each test instance.
    /// </summary>
    private static MemoryPreferences installed;
    private readonly Dictionary<string, object> values = new();

    public static MemoryPreferences Install()
    {
        if (installed == null)
        {
            installed = new MemoryPreferences();
            // SetDefault is looked up by name as a non-public static member, and the installed
            // instance is passed as its only argument.
            typeof(Preferences).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, [installed]);
        }
        return installed;
    }

    /// <summary>
    /// sharedName is ignored by every member, so all named stores share the one dictionary.
    /// </summary>
    public bool ContainsKey(string key, string sharedName = null) => values.ContainsKey(key);
    public void Remove(string key, string sharedName = null) => values.Remove(key);
    public void Clear(string sharedName = null) => values.Clear();
    public void Set<T>(string key, T value, string sharedName = null) => values[key] = value;
    /// <summary>
    /// The stored object is cast straight to T, so reading a key as a type other than the one it
    /// was stored with throws InvalidCastException; a missing key gives defaultValue.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        values.TryGetValue(key, out var value) ? (T)value : defaultValue;
}

[Collection(nameof(FoundationTests))]
public class FoundationTests
{
    public FoundationTests() => MemoryPreferences.Install();

    /// <summary>
    /// Counts fetches and serves the Server field, so a test can tell a cache hit (count unchanged)
    /// from a refetch (count up by one).
    /// </summary>
    private class TextController(string key, int expiry) : CacheItemController<string>(expiry)
    {
        public int Fetches;
        public string Server = "v1";

        protected override string Key => key;

        protected override string FetchData()
        {
            Fetches++;
            return Server;
        }

        /// <summary>
        /// Receives the model given to UpdateDataAndInvalidateCache and takes its "value" as the
        /// new server text.
        /// </summary>
        protected override void UpdateData(Dictionary<string, object> model) => Server = (string)model["value"];

        /// <summary>
        /// Exposes the protected Invalidate, so a test can drop this one key without changing the
        /// data.
        /// </summary>
        public void Drop() => Invalidate();
    }

    [Fact]
    public void Cache_hits_until_expiry_or_invalidation()
    {
        var cache = LocalEnv.Instance.CacheManager;
        var controller = new TextController("hit", 900);

        // Two reads but one fetch: the second read is served from the cache.
        Assert.Equal(("v1", "v1", 1), (controller.GetData(), controller.GetData(), controller.Fetches));

        // An entry past its expiry is fetched again.
        cache.InternalCache["hit"] = new CachedObject("old", cache.CurrentUnixTimeStamp - 5);
        // A timestamp 5 seconds before the current one makes the entry expired, so this read
        // fetches again and Fetches goes from 1 to 2.
        Assert.Equal(("v1", 2), (controller.GetData(), controller.Fetches));

        controller.UpdateDataAndInvalidateCache(new Dictionary<string, object> { { "value", "v2" } });
        // The update also invalidates the key, so the next read fetches the new "v2" and Fetches
        // reaches 3.
        Assert.Equal(("v2", 3), (controller.GetData(), controller.Fetches));

        // invalidateAll drops the other controllers' entries too.
        cache.Store("other", "x", 900);
        controller.UpdateDataAndInvalidateCache(new Dictionary<string, object> { { "value", "v3" } }, true);
        Assert.Throws<CacheEntryNotFoundException>(() => cache.Retrieve("other"));
        Assert.Equal(("v3", 4), (controller.GetData(), controller.Fetches));

        controller.Drop();
        // Invalidation alone forces a refetch: Fetches goes to 5 while the text stays "v3".
        Assert.Equal(("v3", 5), (controller.GetData(), controller.Fetches));
    }

    [Fact]
    public void Cache_rejects_a_payload_of_another_type_and_gives_up_on_entries_that_never_stay()
    {
        LocalEnv.Instance.CacheManager.Store("typed", 42, 900);
        // The key holds an int, but the controller reads strings, so GetData fails on the type of
        // the stored value.
        Assert.Throws<CacheEntryNotCasteableException>(() => new TextController("typed", 900).GetData());

        // Stored already expired, each fetched entry is gone when it is read back.
        var neverValid = new TextController("never", -10);
        Assert.Throws<CacheMaxTriesException>(neverValid.GetData);
        // Three fetches: the controller tries three times before it throws CacheMaxTriesException.
        Assert.Equal(3, neverValid.Fetches);
    }

    [Fact]
    public void Session_survives_a_restart_until_cleared()
    {
        var expires = DateTimeOffset.UtcNow.AddHours(1);
        var session = new UserSession();
        session.UpdateUserCredentials("key-1", 7);
        session.UpdateChatCredentials("chat-1", expires);
        session.User = new UserModel { Id = 7 };

        // A second UserSession stands for a restart: it must read back the token, id and chat
        // credentials saved by the first, but not User.
        var restarted = new UserSession();
        // The expiry is compared in whole Unix seconds, so storing it at second precision still
        // matches.
        Assert.Equal(("key-1", 7, "chat-1", expires.ToUnixTimeSeconds()),
            (restarted.Token, restarted.Id, restarted.ChatUserToken, restarted.ChatExpiresOn.ToUnixTimeSeconds()));
        Assert.Null(restarted.User);

        restarted.Clear();
        var afterLogout = new UserSession();
        // Clear removes the persisted values too, so a later session starts with null tokens and
        // an Id of 0.
        Assert.Equal((null, 0, null), (afterLogout.Token, afterLogout.Id, afterLogout.ChatUserToken));
    }

    [Theory]
    [InlineData("es", "Sí", "Avisar a Ana")]
    [InlineData("en", "Yes", "Notify Ana")]
    public void Translate_follows_the_user_language(string language, string yes, string notify)
    {
        // Translate reads the language from the shared session's User; finally sets it back to
        // null for the other tests in the collection.
        LocalEnv.Instance.CurrentSession.User = new UserModel { Language = language };
        try
        {
            Assert.Equal(yes, Translate.Text("Yes"));
            Assert.Equal(notify, string.Format(Translate.Text("NotifyTo"), "Ana"));
            // The markup extension is called with a null service provider and must give the same
            // text as Translate.Text.
            Assert.Equal(yes, ((Microsoft.Maui.Controls.Xaml.IMarkupExtension)new TranslateExtension { Text = "Yes" }).ProvideValue(null));
        }
        finally
        {
            LocalEnv.Instance.CurrentSession.User = null;
        }
    }

    /// <summary>
    /// 409 has no dedicated mapping in these cases and must come back as a plain Exception.
    /// </summary>
    [Theory]
    [InlineData(400, typeof(RestUtils.BadRequestException))]
    [InlineData(401, typeof(UnauthorizedAccessException))]
    [InlineData(403, typeof(RestUtils.ForbiddenException))]
    [InlineData(404, typeof(RestUtils.NotFoundException))]
    [InlineData(406, typeof(RestUtils.TooManyRequestsException))]
    [InlineData(408, typeof(TimeoutException))]
    [InlineData(500, typeof(RestUtils.InternalServerErrorException))]
    [InlineData(409, typeof(Exception))]
    public void RestUtils_maps_status_codes_to_exceptions(int status, Type expected)
    {
        using var server = new TinyServer(status, "{\"detail\":\"x\"}");
        var ex = Assert.ThrowsAny<Exception>(() =>
            RestUtils.GetItem<TokenResponse>(RestUtils.CreateClient(null, server.Url), "item/"));
        // The types are compared exactly, so a subclass of the expected exception fails the case.
        Assert.Equal(expected, ex.GetType());
        // Only BadRequestException is checked for carrying the raw response body.
        if (ex is RestUtils.BadRequestException bad)
            Assert.Equal("{\"detail\":\"x\"}", bad.ResponseBody);
    }

    [Fact]
    public void RestApi_signs_requests_with_the_session_token()
    {
        using var server = new TinyServer(200, "{\"key\":\"k\",\"id\":3}");
        var session = LocalEnv.Instance.CurrentSession;
        try
        {
            session.UpdateUserCredentials("abc", 3);
            // RestApi.CreateClient signs the request with the current session's token in the
            // "Token <token>" form.
            Assert.Equal(3, RestUtils.GetItem<TokenResponse>(RestApi.CreateClient(server.Url), "item/").Id);
            Assert.Equal("Token abc", server.LastAuthorization);

            session.Token = null;
            // With no token the Authorization header is left off, so the server records null.
            RestUtils.GetItem<TokenResponse>(RestApi.CreateClient(server.Url), "item/");
            Assert.Null(server.LastAuthorization);
        }
        finally
        {
            // Clear puts the shared session back to logged out for the tests that follow.
            session.Clear();
        }
    }

    /// <summary>
    /// Answers every request on a free loopback port with one status and body.
    /// </summary>
    private sealed class TinyServer : IDisposable
    {
        private readonly HttpListener listener = new();
        public readonly string Url;
        public string LastAuthorization;

        public TinyServer(int status, string body)
        {
            // Binding to port 0 lets the OS choose a free port; it is read and released, then
            // handed to HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                // Loops until Dispose closes the listener.
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // Overwritten on each request, so it holds only the most recent request's
                    // header.
                    LastAuthorization = context.Request.Headers["Authorization"];
                    context.Response.StatusCode = status;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    await context.Response.OutputStream.WriteAsync(bytes);
                    // Closing the response ends the reply the client is waiting for; every request
                    // gets the same status and body.
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
