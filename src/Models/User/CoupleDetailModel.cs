/*
 * Maps a couple's detail JSON; the nullable fields stay null when the JSON holds null or lacks the
 * key.
 */
using System;
using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.User;

public class CoupleDetailModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("couple_coexistence_type")]
    public int? CoupleCoexistenceType { get; set; }

    [JsonProperty("couple_relationship_time")]
    public int? CoupleRelationshipTime { get; set; }

    [JsonProperty("number_of_children")]
    public int NumberOfChildren { get; set; }

    [JsonProperty("couple_type")]
    public CoupleTypeEnum? CoupleType { get; set; }

    [JsonProperty("couple_state")]
    public CoupleStateEnum? CoupleState { get; set; }

    [JsonProperty("couple_avatar")]
    public string CoupleAvatar { get; set; }
    
    [JsonProperty("category_to_reinforce")]
    public int? CategoryToReinforce { get; set; }
    
    [JsonProperty("created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// Whole days from Created to the local clock now, truncated, so a record created 36 hours ago
    /// gives 1. JsonIgnore keeps this value out of serialization.
    /// </summary>
    [JsonIgnore]
    public int DaysOfCreation => (DateTime.Now - Created).Days;
}
