using Microsoft.Maui.Storage;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.User;

namespace velvivan.Libraries.Session.SessionModels;

/// <summary>
/// The signed-in session. The token, the user id and the chat credentials are kept in the
/// Preferences, so a new instance (after a restart) starts with what the last one saved. The user
/// and the remote configuration live only in memory and are loaded again at start.
/// </summary>
public class UserSession
{
    private const string TokenKey = "session_token";
    private const string IdKey = "session_user_id";
    private const string ChatTokenKey = "session_chat_token";
    private const string ChatExpiresOnKey = "session_chat_expires_on";

    private string token;

    public UserSession()
    {
        token = Preferences.Default.Get<string>(TokenKey, null);
        Id = Preferences.Default.Get(IdKey, 0);
        ChatUserToken = Preferences.Default.Get<string>(ChatTokenKey, null);
        ChatExpiresOn = DateTimeOffset.FromUnixTimeSeconds(Preferences.Default.Get(ChatExpiresOnKey, 0L));
    }

    public UserModel User { get; set; }

    public RemoteConfigModel RemoteConfig { get; set; }

    public string Token
    {
        get => token;
        set
        {
            token = value;
            Save(TokenKey, value);
        }
    }

    public int Id { get; private set; }

    public string ChatUserToken { get; private set; }

    public DateTimeOffset ChatExpiresOn { get; private set; }

    public void UpdateUserCredentials(string key, int id)
    {
        Token = key;
        Id = id;
        Preferences.Default.Set(IdKey, id);
    }

    public void UpdateChatCredentials(string chatToken, DateTimeOffset expiresOn)
    {
        ChatUserToken = chatToken;
        ChatExpiresOn = expiresOn;
        Save(ChatTokenKey, chatToken);
        Preferences.Default.Set(ChatExpiresOnKey, expiresOn.ToUnixTimeSeconds());
    }

    /// <summary>
    /// Forgets the signed-in user (logout, deleted account, rejected token). The remote
    /// configuration is not the user's and stays.
    /// </summary>
    public void Clear()
    {
        UpdateUserCredentials(null, 0);
        UpdateChatCredentials(null, DateTimeOffset.UnixEpoch);
        User = null;
    }

    private static void Save(string key, string value)
    {
        if (value == null)
            Preferences.Default.Remove(key);
        else
            Preferences.Default.Set(key, value);
    }
}
