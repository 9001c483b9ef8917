/*
 * These tests drive notifications, the assistant chat, purchases and the Me tab's settings through
 * the app end to end, and check each outcome against the server's REST API. NewUser registers a
 * fresh account, logs it in and fills in its profile through the app's IUserSource, then restarts
 * the app so that it starts from the saved session. Call reads the server URL from APP_SERVER_URL
 * and, unless it is given a token, authenticates with the token of LocalEnv's current session.
 * Each server check therefore depends on NewUser having already left that user's session in place.
 */
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Plugin.Firebase.CloudMessaging;
using Plugin.InAppBilling;
using velvivan.Libraries.Services.ChatAI;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using velvivan.ViewModels.Chat;
using Xunit;

namespace velvivan.Tests;

/// <summary>Section G: notifications, the assistant, purchases and the Me tab's settings.</summary>
public class JobsGTests
{
    /// <summary>
    /// One client is shared by Call and by the avatar download, and each request is run
    /// synchronously.
    /// </summary>
    static readonly HttpClient Http = new();

    /// <summary>A new user with a complete profile, logged in through the app and started again on the tabs.</summary>
    static AppDriver NewUser(string name, Dictionary<string, object> more = null)
    {
        // A new GUID in the address keeps every registration unique, so tests never collide over
        // an existing account.
        var email = $"g{Guid.NewGuid():N}@example.com";
        var app = new AppDriver();
        // The account and its profile are set up inside the app before the restart, so the restart
        // finds a complete, saved session.
        app.Run(async () =>
        {
            var users = app.Resolve<IUserSource>();
            await users.RegisterUser(email, "Secret123");
            await users.Login(email, "Secret123");
            var fields = new Dictionary<string, object> { { "first_name", name }, { "language", "en" } };
            // Extra fields override the defaults; when more is null, only first_name and language
            // are sent.
            foreach (var (key, value) in more ?? new()) fields[key] = value;
            await users.Updated(fields);
        });
        app.Restart();
        // WaitIdle returns the screen's text; when it is not the tabs, the walkthrough is over
        // them, and back closes it.
        if (!app.Host.WaitIdle().StartsWith("== MainPage")) app.Do("back"); // the first-run walkthrough
        return app;
    }

    /// <summary>A request to the server with the given token (default: the app's session).</summary>
    static JToken Call(HttpMethod method, string path, object body = null, string token = null)
    {
        var request = new HttpRequestMessage(method, Environment.GetEnvironmentVariable("APP_SERVER_URL") + "/api/" + path);
        // With a null token the header carries the session token; the registration calls pass
        // "none" so that they go out without the user's session.
        request.Headers.Authorization = new AuthenticationHeaderValue("Token", token ?? LocalEnv.Instance.CurrentSession.Token);
        if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        // The status code is not checked, so any body is parsed, and an empty body gives null.
        var text = Http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
    }

    static JObject ServerUser() => (JObject)Call(HttpMethod.Get, "auth/user/");

    static string OpenMe(AppDriver app) => app.Tap("tab: Me");

    [Fact]
    public void Job36_OpeningANotificationMarksItReadAndDeletingRemovesIt()
    {
        using var app = NewUser("Nia");
        // The logged-in user's server id is the recipient of the notifications sent below.
        var me = (int)ServerUser()["id"];
        // Registering a second account returns its auth key, which is then used as the sending
        // user's token.
        var sender = (string)Call(HttpMethod.Post, "auth/registration/",
            new { email = $"s{Guid.NewGuid():N}@example.com", password1 = "x", password2 = "x", first_name = "Sam" }, "none")["key"];
        Call(HttpMethod.Post, "notification/send/", new { code = "001A", user_id_to_send_notification = me }, sender);
        Call(HttpMethod.Post, "notification/send/", new { code = "006B", user_id_to_send_notification = me }, sender);
        // This looks only in the first page's results and returns null once no held notification
        // has that code.
        JToken Held(string code) => Call(HttpMethod.Get, "user-in-app-notifications/")["results"]
            .FirstOrDefault(n => (string)n["in_app_notification"]["code"] == code);

        app.Do($"tap {app.Target("Notifications")}");
        // Both rows must be listed; the test relies on 001A showing as the welcome and 006B as the
        // quiz notice.
        Assert.Contains("Sam took the balance quiz.", app.WaitFor("Welcome, Sam!", 15));

        // Target gives an element's index; the element after the quiz text is that row's Open
        // button.
        app.Do($"tap {app.Target("Sam took the balance quiz.") + 1}"); // the row's Open
        Assert.Equal("BalanceRelationshipQuizPage", app.Page.GetType().Name);
        // Opening the notification must clear its "new" flag on the server.
        Assert.False((bool)Held("006B")["new"]);

        app.Do("back");
        // The element before the welcome text is that row's Delete button.
        app.Do($"tap {app.Target("Welcome, Sam!") - 1}"); // the row's Delete
        Assert.Null(Held("001A"));
        Assert.DoesNotContain("Welcome, Sam!", app.Host.WaitIdle());
    }

    [Fact]
    public void Job36_ANotificationDeliveredToAnEmptyListShowsOnIt()
    {
        using var app = NewUser("Ola");
        var me = (int)ServerUser()["id"];
        app.Do($"tap {app.Target("Notifications")}");
        // The list is already open and empty when the notification is sent, so it can only appear
        // through the push handler.
        Assert.Equal("NotificationPage", app.Page.GetType().Name);
        var sender = (string)Call(HttpMethod.Post, "auth/registration/",
            new { email = $"s{Guid.NewGuid():N}@example.com", password1 = "x", password2 = "x", first_name = "Sam" }, "none")["key"];
        Call(HttpMethod.Post, "notification/send/", new { code = "001A", user_id_to_send_notification = me }, sender);

        // The push reaches the device, as the platform hands it to the messaging plugin.
        app.Run(() => { CrossFirebaseCloudMessaging.Current.OnNotificationReceived(new FCMNotification("Sam", "Welcome")); return Task.CompletedTask; });
        // Receiving the push must make the open page load and show the new notification.
        Assert.Contains("Welcome, Sam!", app.WaitFor("Welcome, Sam!", 15));
    }

    /// <summary>The assistant's chat, opened from Home.</summary>
    static void OpenChat(AppDriver app)
    {
        app.Tap("button: Chat");
        app.Tap("Go to");
        Assert.Equal("ChatNoaPage", app.Page.GetType().Name);
        // The input appears only once the chat is ready, which can take up to 15 seconds.
        app.WaitFor("input", 15);
    }

    static void Send(AppDriver app, string text)
    {
        app.Do($"type {app.Target("input")} {text}");
        // The element right after the input is the send button.
        app.Do($"tap {app.Target("input") + 1}");
    }

    /// <summary>The chat page's bubbles once it shows that many (it polls): the user's messages, and "Noa" for each answer.</summary>
    static string[] Bubbles(AppDriver app, int count)
    {
        // The view model is read on the UI thread, and the assistant's answers become "Noa"
        // because their wording varies.
        string[] Shown() => app.Host.Ui.Get(() => app.ViewModel<ChatNoaPageViewModel>().ChatMessageList
            .Select(m => m.SenderDisplayName == "Noa" ? "Noa" : m.Content.Message).ToArray());
        var until = DateTime.UtcNow.AddSeconds(15);
        while (Shown().Length < count && DateTime.UtcNow < until) Thread.Sleep(300);
        return Shown();
    }

    [Fact]
    public void Job37_TheAssistantChatIsGreetedAndAnswersWhatTheUserTypesAcrossARestart()
    {
        // Premium and is_noa_available open the chat, and gender 1 and the birth date feed the
        // greeting checked below.
        using var app = NewUser("Noe", new() { { "premium", true }, { "is_noa_available", true }, { "gender", 1 }, { "date_of_birth", "1990-05-05T00:00:00" } });
        OpenChat(app);
        // The greeting is sent, not shown; the assistant's answer to it is, and each message the user sends is answered.
        Assert.Equal(new[] { "Noa" }, Bubbles(app, 1));
        Send(app, "How do we talk more?");
        Assert.Equal(new[] { "Noa", "How do we talk more?", "Noa" }, Bubbles(app, 3));
        Send(app, "And listen?");
        var shown = Bubbles(app, 5);
        Assert.Equal(new[] { "Noa", "How do we talk more?", "Noa", "And listen?", "Noa" }, shown);

        // The server keeps the user's chat identity and thread; the thread opens with the greeting.
        var chat = Call(HttpMethod.Get, "users-chat-ai/identity/");
        var messages = new List<Azure.Communication.Chat.ChatMessage>();
        app.Run(async () =>
        {
            var client = app.Resolve<IChatClient>();
            // The identity the app's chat client reports must be the one stored on the server.
            var identity = await client.InitializeAndGetIdentity();
            Assert.Equal((string)chat["identity"], identity);
            messages = await client.GetMessages(await client.CreateThread("Noe", identity));
        });
        // Only text messages the user sent are kept, ordered by id so that they follow the order
        // in which they were sent.
        var texts = messages.Where(m => m.Type == Azure.Communication.Chat.ChatMessageType.Text && m.SenderDisplayName != "Noa").OrderBy(m => m.Id).Select(m => m.Content.Message).ToList();
        // The greeting renders gender 1 as "Female", and the age is just the current year minus
        // 1990, whatever the day of the year.
        Assert.Equal(new[] { $"Hi, I'm Noe, Female, {DateTime.Now.Year - 1990} years old.", "How do we talk more?", "And listen?" }, texts);

        // After a restart the chat goes on: the earlier messages show, and a new one is answered.
        app.Restart();
        // The walkthrough appears again on the restart, and back closes it.
        app.Do("back"); // the walkthrough, closed without its button, shows again
        OpenChat(app);
        // The five earlier bubbles must be reloaded from the thread after the restart.
        Assert.Equal(shown, Bubbles(app, 5));
        Send(app, "Anything else?");
        Assert.Equal(shown.Append("Anything else?").Append("Noa"), Bubbles(app, 7));
    }

    [Fact]
    public void Job38_BuyingASubscription()
    {
        using var app = NewUser("Paz");
        OpenMe(app);
        app.Tap("Start your free trial");
        Assert.Equal("SubscriptionPackPage", app.Page.GetType().Name);

        // The store answers unpaid: the purchase ends as a cancel, silently, and nothing is bought.
        var subscribe = app.Target("Start Monthly");
        app.Do($"tap {subscribe}");
        Assert.Equal("SubscriptionPackPage", app.Page.GetType().Name);
        // The unpaid attempt must leave the user without premium and without any recorded
        // purchase.
        Assert.False((bool)ServerUser()["premium"]);
        Assert.Empty(Call(HttpMethod.Get, "purchases/")["results"]);

        // Paid in the store: the purchase is posted, the user turns premium and the success page shows.
        InAppBillingStandIn.SetPurchase(new InAppBillingPurchase { ProductId = "sub_month", PurchaseToken = "tok-" + Guid.NewGuid(), TransactionDateUtc = DateTime.UtcNow, IsAcknowledged = false });
        try
        {
            app.Do($"tap {subscribe}");
            Assert.Equal("SuccessGoPremiumPage", app.Page.GetType().Name);
            Assert.True((bool)ServerUser()["premium"]);
            Assert.Equal("sub_month", (string)Call(HttpMethod.Get, "purchases/")["results"].Single()["product_id"]);
        }
        finally
        {
            // The purchase is cleared even when an assertion fails, so later tests meet an unpaid
            // store again.
            InAppBillingStandIn.SetPurchase(null);
        }
    }

    [Fact]
    public void Job39_RestoringWithoutAPurchaseSaysNoneWasFound()
    {
        using var app = NewUser("Rut");
        OpenMe(app);
        // Restoring with nothing bought shows a dialog, and "tap 1" dismisses it back to the Me
        // page.
        Assert.Contains("We found no Premium purchase to restore.", app.Tap("Restore purchase"));
        Assert.Contains("-- MePage --", app.Do("tap 1"));
        Assert.False((bool)ServerUser()["premium"]);
    }

    [Fact]
    public void Job40_EditingMyDataSavesItOnTheServer()
    {
        using var app = NewUser("Ida");
        OpenMe(app);
        app.Tap("My information");
        Assert.Equal("MyDataPage", app.Page.GetType().Name);

        // Emptying the name field must block saving with "Invalid name".
        app.Do($"type {app.Target("input: \"Ida\"")} ");
        Assert.Contains("Invalid name", app.Tap("button: Save"));
        app.Do("tap 1");

        // The emptied field is now matched by its empty value.
        app.Do($"type {app.Target("input: \"\"")} Ivy");
        // The year is typed into the element that follows the "Year of birth" label.
        app.Do($"type {app.Target("Year of birth") + 1} 1991");
        app.Do($"type {app.Target("picker Gender")} 1");
        app.Do($"type {app.Target("picker Country")} Spain");
        var me = app.Tap("button: Save");

        // A valid save returns to the tabs, and the Me tab shows the new name.
        Assert.Equal("MainPage", app.Page.GetType().Name);
        Assert.Contains("Ivy", me);
        var user = ServerUser();
        Assert.Equal("Ivy", (string)user["first_name"]);
        Assert.Equal(1, (int)user["gender"]);
        Assert.Equal("Spain", (string)user["country"]);
        Assert.Equal(1991, ((DateTime)user["date_of_birth"]).Year);
    }

    [Fact]
    public void Job41_ChangingMyAvatarUploadsThePickedPhoto()
    {
        using var app = NewUser("Ava");
        OpenMe(app);
        // A unique temporary path keeps parallel runs from sharing the file.
        var photo = Path.Combine(Path.GetTempPath(), $"avatar-{Guid.NewGuid():N}.png");
        File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
        // The app's file picker returns this path.
        app.PickedFile = photo;
        app.Tap("Ava"); // the edit button on the avatar
        app.Tap("Choose from gallery");

        var avatar = ServerUser()["avatar"];
        // The stored image must hold exactly the bytes that were picked.
        Assert.Equal(File.ReadAllBytes(photo), Http.GetByteArrayAsync((string)avatar["image"]).GetAwaiter().GetResult());
        Assert.Contains($"image: {avatar["image"]}", app.WaitFor("image:", 15));
    }

    [Fact]
    public void Job42_TheNotificationSwitchTurnsPushOnAndOff()
    {
        using var app = NewUser("Pia");
        OpenMe(app);
        // Tap returns the screen after the tap, and the switch starts off.
        Assert.Contains("switch: on", app.Tap("switch: off"));
        Assert.True((bool)ServerUser()["is_send_notifications"]);
        Assert.Contains("switch: off", app.Tap("switch: on"));
        Assert.False((bool)ServerUser()["is_send_notifications"]);
    }

    [Fact]
    public void Job43_ChangingTheLanguageSavesItAndTheTextsFollow()
    {
        using var app = NewUser("Leo");
        OpenMe(app);
        app.Tap("Language");
        Assert.Equal("SelectLanguagePage", app.Page.GetType().Name);
        app.Tap("Español");
        var home = app.Tap("Save");

        // The language is saved on the server before the app rebuilds its root.
        Assert.Equal("es", (string)ServerUser()["language"]);
        Assert.Equal("MainPage", app.Root.GetType().Name);
        // The walkthrough may come up again after the rebuild, and back clears it before the tab
        // titles are checked.
        if (app.Page.GetType().Name == "WalkthroughPage") home = app.Do("back"); // shown again: its cache was dropped
        // "Yo" is the Spanish title of the Me tab.
        Assert.Contains("tab: Yo", home);
    }

    [Fact]
    public void Job44_TheMeTabLinksOpenMailShareAndBrowser()
    {
        using var app = NewUser("Eva");
        OpenMe(app);
        foreach (var link in new[] { "Contact", "Try this app for couples!", "Do you like the app? Rate it!", "Acknowledgements", "Instagram", "Facebook", "Twitter", "TikTok" })
            app.Tap(link);

        // The first link opens mail, the second opens a share sheet, and the remaining six open
        // the browser.
        Assert.StartsWith("email to info@company.example", app.Said[0]);
        Assert.StartsWith("share: ", app.Said[1]);
        Assert.All(app.Said.Skip(2), said => Assert.StartsWith("browser: ", said));
        Assert.Contains("/acknowledgements", app.Said[3]);
        Assert.Equal(8, app.Said.Count);
        // None of the links navigates away from the Me page.
        Assert.Equal("MePage", app.Shown.GetType().Name);
    }
}
