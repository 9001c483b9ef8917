/*
 * Holds the state of a user's map as shown on a card: the map itself, whether it is available, the
 * activity limit and whether it is reached, the time of the last activity and whether it is locked
 * by the couple.
 */
using System;
using Newtonsoft.Json;
using velvivan.Models.UserMaps;

namespace velvivan.Models.Cards;

public class UserMapCardModel
{
    [JsonProperty("user_map")]
    public UserMapsModel UserMap { get; set; }
    
    [JsonProperty("user_map_available")]
    public bool UserMapAvailable { get; set; }
    
    [JsonProperty("max_activity")]
    public int MaxActivity { get; set; }
    
    [JsonProperty("is_max_activity")]
    public bool IsMaxActivity { get; set; }
    
    [JsonProperty("last_activity_time")]
    public DateTime? LastActivityTime { get; set; }
    
    [JsonProperty("locked_map_by_couple")]
    public bool LockedMapByCouple { get; set; }
}
