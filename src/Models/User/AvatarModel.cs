/*
 * Maps the id, image and avatar_type fields of an avatar JSON object onto typed properties through
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;
using velvivan.Constants.Enums;

namespace velvivan.Models.User;

public class AvatarModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("image")]
    public string Image { get; set; }

    [JsonProperty("avatar_type")]
    public AvatarTypeEnum AvatarType { get; set; }
}
