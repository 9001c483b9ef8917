/*
 * Carries the data for a notification to be sent: a code, the recipient's user id, optional
 * related ids, and url, image and color strings, each named for JSON. NotificationCacheController
 * posts these fields under the same names.
 */
using Newtonsoft.Json;

namespace velvivan.Models.Notification;

public class NotificationModel
{
    [JsonProperty("code")]
    public string Code { get; set; }
    
    [JsonProperty("user_id_to_send_notification")]
    public int UserIdToSendNotification { get; set; }
    
    [JsonProperty("user_map")]
    public int? UserMap { get; set; }
    
    [JsonProperty("user_activity")]
    public int? UserActivity { get; set; }
    
    [JsonProperty("instance_id")]
    public int? InstanceId { get; set; }
    
    [JsonProperty("couple_instance_id")]
    public int? CoupleInstanceId { get; set; }
    
    [JsonProperty("url")]
    public string Url { get; set; }
    
    [JsonProperty("image")]
    public string Image { get; set; }
    
    [JsonProperty("color")]
    public string Color { get; set; }
}
