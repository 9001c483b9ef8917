// Stand-in for Azure.Communication.Identity: creates chat users and issues their access tokens from the
// in-process service; nothing leaves the process.
using Azure.Core;

namespace Azure.Communication.Identity;

public class CommunicationIdentityClient
{
    /// <summary>
    /// Ignores both arguments; the SDK sends key-signed requests to the endpoint.
    /// </summary>
    public CommunicationIdentityClient(Uri endpoint, AzureKeyCredential credential)
    {
    }

    public Task<Response<CommunicationUserIdentifier>> CreateUserAsync(CancellationToken cancellationToken = default)
    {
        var user = new CommunicationUserIdentifier(CommunicationService.CreateUser());
        return Task.FromResult(StandInResponse.FromValue(user, 201));
    }

    public Task<Response<AccessToken>> GetTokenAsync(CommunicationUserIdentifier communicationUser,
        IEnumerable<CommunicationTokenScope> scopes, CancellationToken cancellationToken = default)
    {
        var (token, expiresOn) = CommunicationService.IssueToken(communicationUser.Id);
        return Task.FromResult(StandInResponse.FromValue(new AccessToken(token, expiresOn)));
    }
}

public enum CommunicationTokenScope
{
    Chat,
}
