using RestSharp;
using RestSharp.Authenticators.OAuth2;

namespace velvivan.Libraries.Services.HubSpot;

/// <summary>
/// Builds a RestClient for the HubSpot API that sends the access token as a Bearer authorization
/// header.
/// </summary>
public class HubSpotClient
{
    private const string Bearer = "Bearer";
    private static readonly string AccessToken = System.Environment.GetEnvironmentVariable("HUBSPOT_ACCESS_TOKEN") ?? "YOUR_HUBSPOT_ACCESS_TOKEN";
    
    /// <summary>
    /// Each call returns a new client. Callers create one per request. The HUBSPOT_URL setting, where set,
    /// takes the place of HubSpot's address.
    /// </summary>
    public static RestClient Create()
    {
        return new RestClient(new RestClientOptions(System.Environment.GetEnvironmentVariable("HUBSPOT_URL") ?? "https://api.hubspot.com")
        {
            Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(AccessToken, Bearer)
        });
    }
}
