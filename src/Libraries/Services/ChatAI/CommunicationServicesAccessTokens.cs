/*
 * Issues chat identities and access tokens through the communication identity client.
 * CreateIdentity returns an identity already stored for the user when there is one, and only
 * otherwise creates a new user and logs an analytics event. GetAccessToken requests a chat-scoped
 * token for a given or newly obtained identity, then writes the token and its expiry into the
 * current session, where ChatClientServices later reads them.
 */
using Azure;
using Azure.Communication;
using Azure.Communication.Identity;
using Azure.Core;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Session;
using velvivan.Models.User;

namespace velvivan.Libraries.Services.ChatAI
{
    public class CommunicationServicesAccessTokens : ICommunicationServicesAccessTokens
    {
        private readonly CommunicationIdentityClient _client;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IUsersChatAi _usersChatAi;

        public CommunicationServicesAccessTokens(IFirebaseAnalyticsService firebaseAnalyticsService, IUsersChatAi usersChatAi)
        {
            _client = InitializeClient();
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _usersChatAi = usersChatAi;
        }

        private CommunicationIdentityClient InitializeClient()
        {
            // The key is read from the ACS_ACCESS_KEY environment variable, and a fixed fallback
            // is used when that variable is unset.
            return new CommunicationIdentityClient(new Uri("https://chat-service.example/"),
                new AzureKeyCredential(System.Environment.GetEnvironmentVariable("ACS_ACCESS_KEY") ?? "<ACS_ACCESS_KEY>"));
        }

        public async Task<string> CreateIdentity()
        {
            var existingIdentity = await _usersChatAi.GetIdentity();

            if (existingIdentity?.Identity != null)
            {
                return existingIdentity.Identity;
            }

            var newIdentity = (await _client.CreateUserAsync()).Value.Id;
            _firebaseAnalyticsService.LogEvent("use_the_noa_chat");
            LocalEnv.Instance.Log.Info("Create new identity and save to backend: " + newIdentity);
            return newIdentity;
        }

        public async Task<string> GetAccessToken(string currentIdentity = null)
        {
            // A null identity falls back to CreateIdentity, which can create a new user on the
            // service.
            var identity = currentIdentity ?? await CreateIdentity();
            var identityUserIdentifier = new CommunicationUserIdentifier(identity);
            Response<AccessToken> accessToken = await
                _client.GetTokenAsync(identityUserIdentifier, scopes: new[] { CommunicationTokenScope.Chat });
            var token = accessToken.Value.Token;
            // Saving the expiry here lets CompareDateToRefreshToken decide, the next time a client
            // is created, whether this token can be reused.
            LocalEnv.Instance.CurrentSession.UpdateChatCredentials(token, accessToken.Value.ExpiresOn);
            return token;
        }
    }
}
