/*
 * A bindable model for one activity option, filled from JSON by Newtonsoft through snake_case
 * keys. Every setter returns early when the new value equals the stored one, so PropertyChanged
 * fires only on a real change. Selected, ShowImage and ActivityId are left out of JSON and hold
 * client-side state. OptionQuestion and OptionAnswer have no backing field and are built from
 * OptionText as a format string, reading the current session's user on every get.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;

namespace velvivan.Models.Activities
{
    public class OptionsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable backing fields, so keys absent from the JSON stay null rather than zero.
        /// </summary>
        private int? id;
        private string optionText;
        private string optionImage;
        private string image;
        private string optionDetail;
        private int? optionCategory;
        private int? linkId;

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty("id")]
        public int? Id { get => id; set { if (id == value) { return; } else { id = value; OnPropertyChanged(); } } }
        [JsonProperty("option_text")]
        public string OptionText { get => optionText; set { if (optionText == value) { return; } else { optionText = value; OnPropertyChanged("OptionQuestion"); OnPropertyChanged("OptionAnswer"); OnPropertyChanged(); } } }
        [JsonProperty("option_image")]
        public string OptionImage { get => optionImage; set { if (optionImage == value) { return; } else { optionImage = value; OnPropertyChanged(); } } }
        [JsonProperty("image")]
        public string Image { get => image; set { if (image == value) { return; } else { image = value; OnPropertyChanged(); } } }
        [JsonProperty("option_detail")]
        public string OptionDetail { get => optionDetail; set { if (optionDetail == value) { return; } else { optionDetail = value; OnPropertyChanged(); } } }
        [JsonProperty("option_category")]
        public int? OptionCategory { get => optionCategory; set { if (optionCategory == value) { return; } else { optionCategory = value; OnPropertyChanged(); } } }
        [JsonProperty("link_id")]
        public int? LinkId { get => linkId; set { if (linkId == value) { return; } else { linkId = value; OnPropertyChanged(); } } }

        private bool _selected;
        [JsonIgnore]
        public bool Selected
        {
            get => _selected;
            set { if (_selected == value) { return; } else { _selected = value; OnPropertyChanged(); } }
        }

        private bool _showImage;
        [JsonIgnore]
        public bool ShowImage
        {
            get => _showImage;
            set { if (_showImage == value) { return; } else { _showImage = value; OnPropertyChanged(); } }
        }

        private int? activityId;
        [JsonIgnore]
        public int? ActivityId { get => activityId; set { if (activityId == value) { return; } else { activityId = value; OnPropertyChanged(); } } }

        //not in api
        [JsonIgnore]
        public string OptionQuestion
        {
            get { //additionally question string for couples
                if (OptionText == null)
                {
                    return null;
                }
                // The property pattern matches only a non-null User whose IsCouple is true; a null
                // User takes the translated fallback below.
                if (LocalEnv.Instance.CurrentSession.User is { IsCouple: true })
                {
                    // OptionText's {0} gets the partner's first name, e.g. "Does {0} agree?" with
                    // partner name "A" gives "Does A agree?"; if CoupleInfo is null the argument
                    // is null and string.Format inserts an empty string.
                    return string.Format(OptionText, LocalEnv.Instance.CurrentSession.User.CoupleInfo?.FirstName);
                }
                return string.Format(OptionText, Translate.Text("YourPartner"));
            }
        }

        [JsonIgnore]
        public string OptionAnswer
        {
            get
            { //additionally answer string for couples
                if (OptionText == null)
                {
                    return OptionText;
                }
                if (LocalEnv.Instance.CurrentSession.User is { IsCouple: true })
                {
                    // Unlike OptionQuestion, the answer form uses the signed-in user's own first
                    // name.
                    return string.Format(OptionText, LocalEnv.Instance.CurrentSession.User.FirstName);
                }
                return string.Format(OptionText, Translate.Text("Your"));
            }
        }
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // With no subscribers this is a no-op; CallerMemberName supplies the calling
            // property's name when no name is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
