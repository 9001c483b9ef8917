// Stand-in for the Azure Communication Services resource: the access tokens it issued to the identities it created,
// shared by the identity and chat clients and kept in the service's record (see ServiceRecord).
namespace Azure.Communication;

internal static class CommunicationService
{
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);

    private class Tokens
    {
        public Dictionary<string, Issued> All { get; set; } = new();
    }

    private record Issued(string UserId, DateTimeOffset ExpiresOn);

    internal static string CreateUser() => "8:acs:" + Guid.NewGuid();

    internal static (string Token, DateTimeOffset ExpiresOn) IssueToken(string userId)
    {
        var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        var expiresOn = DateTimeOffset.UtcNow + TokenLifetime;
        ServiceRecord.Use((Tokens tokens) => tokens.All[token] = new Issued(userId, expiresOn));
        return (token, expiresOn);
    }

    /// <summary>The user the token was issued to; a token not issued here, or expired, is refused with 401.</summary>
    internal static string Authenticate(CommunicationTokenCredential credential)
    {
        var issued = ServiceRecord.Use((Tokens tokens) => credential.Token == null ? null : tokens.All.GetValueOrDefault(credential.Token));
        if (issued != null && issued.ExpiresOn > DateTimeOffset.UtcNow)
        {
            return issued.UserId;
        }
        throw new RequestFailedException(401, "The access token is not valid.");
    }
}
