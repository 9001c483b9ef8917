// Stand-in for the Azure Communication Services resource: the process-wide record of the identities it created and
// the access tokens it issued, shared by the identity and chat clients.
namespace Azure.Communication;

internal static class CommunicationService
{
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);
    private static readonly Dictionary<string, (string UserId, DateTimeOffset ExpiresOn)> Tokens = new();
    private static readonly HashSet<string> Users = new();

    internal static string CreateUser()
    {
        var id = "8:acs:" + Guid.NewGuid();
        lock (Users) Users.Add(id);
        return id;
    }

    internal static (string Token, DateTimeOffset ExpiresOn) IssueToken(string userId)
    {
        var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        var expiresOn = DateTimeOffset.UtcNow + TokenLifetime;
        lock (Users)
        {
            Users.Add(userId);
            Tokens[token] = (userId, expiresOn);
        }
        return (token, expiresOn);
    }

    /// <summary>The user the token was issued to; a token not issued here, or expired, is refused with 401.</summary>
    internal static string Authenticate(CommunicationTokenCredential credential)
    {
        lock (Users)
        {
            if (credential.Token != null && Tokens.TryGetValue(credential.Token, out var issued) && issued.ExpiresOn > DateTimeOffset.UtcNow)
            {
                return issued.UserId;
            }
        }
        throw new RequestFailedException(401, "The access token is not valid.");
    }
}
