/*
 * Reads Firebase Remote Config values as typed objects, after loading defaults from an XML
 * resource at construction.
 */
using Firebase.RemoteConfig;
using Newtonsoft.Json;
using velvivan.Libraries.Session;

namespace velvivan.Libraries.Services.Firebase;

public class RemoteConfigurationService : IRemoteConfigurationService
{
    public RemoteConfigurationService()
    {
        FirebaseRemoteConfig.Instance.SetDefaultsAsync(Resource.Xml.remote_config_defaults);
    }

    /// <summary>
    /// Failures are logged but not rethrown, so callers continue after a failed fetch.
    /// </summary>
    public async Task FetchAndActivateAsync()
    {
        try
        {
            await FirebaseRemoteConfig.Instance.FetchAsync(3600);
            FirebaseRemoteConfig.Instance.FetchAndActivate();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error("Config not fetched... " + e.Message);
        }
    }
    
    /// <summary>
    /// Each value is read as a JSON string and deserialized into TInput; malformed JSON makes
    /// Newtonsoft throw.
    /// </summary>
    public async Task<TInput> GetAsync<TInput>(string key)
    {
        return await Task.FromResult(JsonConvert.DeserializeObject<TInput>(FirebaseRemoteConfig.Instance.GetString(key)));
    }
}
