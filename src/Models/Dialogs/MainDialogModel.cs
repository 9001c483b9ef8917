/*
 * JSON shape of a dialog set, with a numeric id, a guid string and the dialogs it holds.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace velvivan.Models.Dialogs
{
    public class MainDialogModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("dialogs")]
        public IEnumerable<DialogModel> Dialogs { get; set; }
    }
}
