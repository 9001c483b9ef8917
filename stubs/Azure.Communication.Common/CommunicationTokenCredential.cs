// Stand-in for Azure.Communication.Common: the access token a chat client presents.
namespace Azure.Communication;

public sealed class CommunicationTokenCredential
{
    public CommunicationTokenCredential(string token)
    {
        Token = token;
    }

    internal string Token { get; }
}
