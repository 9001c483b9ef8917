/*
 * Holds a product promotion that Newtonsoft.Json fills from snake_case JSON fields such as
 * group_id; it has no behavior of its own.
 */
using Newtonsoft.Json;


namespace velvivan.Models.Product
{
    public class ProductPromotionModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Mapped as text, unlike the numeric Id.
        /// </summary>
        [JsonProperty("group_id")]
        public string GroupId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
