// Stand-in for Plugin.Firebase.CloudMessaging: a received notification's payload.
namespace Plugin.Firebase.CloudMessaging;

public class FCMNotification
{
    public FCMNotification(string title, string body, IDictionary<string, string> data = null)
    {
        Title = title;
        Body = body;
        Data = data ?? new Dictionary<string, string>();
    }

    public string Title { get; }
    public string Body { get; }
    public IDictionary<string, string> Data { get; }
}
