using RestSharp;
using RestSharp.Authenticators;
using velvivan.Constants;
using velvivan.Libraries.Session;

namespace velvivan.Libraries.Network
{
    /// <summary>
    /// Makes the REST clients of the app: based on API_URL unless told otherwise, and signed with
    /// the session's token when there is one (login and registration go without).
    /// </summary>
    public class RestApi
    {
        public static RestClient CreateClient(string baseUrl = null)
        {
            var token = LocalEnv.Instance.CurrentSession.Token;
            return RestUtils.CreateClient(string.IsNullOrEmpty(token) ? null : new TokenAuthenticator(token), baseUrl ?? UrlConstants.API_URL);
        }

        /// <summary>
        /// The backend's token authentication: "Authorization: Token &lt;key&gt;".
        /// </summary>
        private class TokenAuthenticator(string token) : AuthenticatorBase(token)
        {
            protected override ValueTask<Parameter> GetAuthenticationParameter(string accessToken) =>
                new(new HeaderParameter(KnownHeaders.Authorization, "Token " + accessToken));
        }
    }
}
