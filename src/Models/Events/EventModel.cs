/*
 * Holds one event as read from the events API, bound to snake_case JSON fields. EventType and
 * CardState are nullable enums, so an absent or null field leaves them null.
 */
using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.Events;

public class EventModel
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("event_type")] public EventTypeEnum? EventType { get; set; }

    [JsonProperty("card_state")] public CardStatesEnum? CardState { get; set; }

    [JsonProperty("reproduction_time")] public TimeSpan? ReproductionTime { get; set; }

    [JsonProperty("saved")] public bool Saved { get; set; }

    [JsonProperty("shared")] public bool Shared { get; set; }

    [JsonProperty("like")] public bool Like { get; set; }

    [JsonProperty("dislike")] public bool Dislike { get; set; }
}
