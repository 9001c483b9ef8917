/*
 * Maps a partner's profile JSON, with the avatar as a nested AvatarModel and three separate
 * premium flags.
 */
using Newtonsoft.Json;

namespace velvivan.Models.User;

public class CoupleModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("first_name")]
    public string FirstName { get; set; }

    [JsonProperty("last_name")]
    public string LastName { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("avatar")]
    public AvatarModel Avatar { get; set; }

    [JsonProperty("premium_status")]
    public bool PremiumStatus { get; set; }

    [JsonProperty("premium")]
    public bool Premium { get; set; }

    [JsonProperty("premium_free")]
    public bool PremiumFree { get; set; }

    /// <summary>
    /// Kept as the raw string from the JSON; nothing here parses it into a date.
    /// </summary>
    [JsonProperty("date_of_birth")]
    public string DateOfBirth { get; set; }
}
