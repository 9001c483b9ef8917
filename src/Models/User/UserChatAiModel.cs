/*
 * Carries a chat identity and thread id, bound to the JSON keys identity and chat_thread_id.
 */
using Newtonsoft.Json;

namespace velvivan.Models.User;

public class UserChatAiModel
{
    [JsonProperty("identity")]
    public string? Identity { get; set; }
    
    [JsonProperty("chat_thread_id")]
    public string? ChatThreadId { get; set; }
}
