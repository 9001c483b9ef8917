using Newtonsoft.Json;

namespace velvivan.Libraries.Network
{
    /// <summary>
    /// Reply to login and registration: the session key and the user's id.
    /// </summary>
    public class TokenResponse
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
