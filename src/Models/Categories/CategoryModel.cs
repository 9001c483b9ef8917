/*
 * A bindable category model filled from JSON by Newtonsoft using snake_case names, with each
 * setter raising PropertyChanged only when the incoming value differs from the stored one. Some
 * setters also announce a dependent computed property (BenefitsList, BrushPrimaryColor, Progress,
 * Transformations) just before their own name, so bindings on those values re-read them. The three
 * color properties fall back to fixed hex defaults while their backing field is null. Computed
 * properties are rebuilt on every get rather than cached, so each read returns a fresh list or
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Models.Quiz.InitialQuiz;

namespace velvivan.Models.Categories;

/// <summary>
/// Members marked JsonIgnore (PremiumBlocked, CoupleQuiz, IsBusy and the computed values) are
/// neither read from nor written to JSON and must be set or derived by app code.
/// </summary>
public class CategoryModel : INotifyPropertyChanged
{
    /// <summary>
    /// Fallback colors returned by the color getters when the backing field is null; assigning null
    /// restores the fallback without storing it.
    /// </summary>
    private const string PrimaryColorHex = "#06AED4";
    private const string SecondaryColorHex = "#12B76A";
    private const string LightColorHex = "#FFFFFF";

    private int _id;
    private string _name;
    private string _description;
    private string _descriptionPreview;
    private string _benefits;
    private CategoryTypeEnum? _categoryType;
    private string _image;
    private string _icon;
    private string _mapCharacter;
    private string _mapImageTip;
    private string _backgroundImageCard;
    private string _primaryColor;
    private string _secondaryColor;
    private string _lightColor;
    private string _courseMaps;
    private int _mapsProgress;
    private int _totalMaps;
    private bool _premium;
    private bool _newMaps;
    private bool _initial;
    private int _order;
    private bool _available;
    private bool _premiumBlocked;
    private CategoryFeedbackModel _userCategoryFeedback;
    private bool _generic;
    private int _totalActivities;
    private int _totalNewActivities;
    private string _currentMapName;
    private CoupleQuizModel _coupleQuiz;
    private bool _isBusy;

    public event PropertyChangedEventHandler PropertyChanged;

    [JsonProperty("id")]
    public int Id
    {
        get => _id;
        set
        {
            // Every setter in this class uses the same guard: returning early when the value is
            // unchanged suppresses a redundant PropertyChanged and the UI refresh it would
            // trigger.
            if (_id == value)
            {
                return;
            }

            _id = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("name")]
    public string Name
    {
        get => _name;
        set
        {
            // Ordinal comparison is case-sensitive and treats two nulls as equal, so "a" to "A"
            // raises a change but null to null does not.
            if (string.Equals(_name, value, StringComparison.Ordinal))
            {
                return;
            }

            _name = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("description")]
    public string Description
    {
        get => _description;
        set
        {
            if (string.Equals(_description, value, StringComparison.Ordinal))
            {
                return;
            }

            _description = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("description_preview")]
    public string DescriptionPreview
    {
        get => _descriptionPreview;
        set
        {
            if (string.Equals(_descriptionPreview, value, StringComparison.Ordinal))
            {
                return;
            }

            _descriptionPreview = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("benefits")]
    public string Benefits
    {
        get => _benefits;
        set
        {
            if (string.Equals(_benefits, value, StringComparison.Ordinal))
            {
                return;
            }

            _benefits = value;
            // BenefitsList is parsed from this text, so its bindings are told to re-read whenever
            // the raw string changes.
            OnPropertyChanged(nameof(BenefitsList));
            OnPropertyChanged();
        }
    }

    [JsonProperty("category_type")]
    public CategoryTypeEnum? CategoryType
    {
        get => _categoryType;
        set
        {
            // Nullable.Equals treats two nulls as equal and null against a value as different, so
            // clearing a set type raises a change.
            if (Nullable.Equals(_categoryType, value))
            {
                return;
            }

            _categoryType = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("image")]
    public string Image
    {
        get => _image;
        set
        {
            if (string.Equals(_image, value, StringComparison.Ordinal))
            {
                return;
            }

            _image = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("icon")]
    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal))
            {
                return;
            }

            _icon = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("map_character")]
    public string MapCharacter
    {
        get => _mapCharacter;
        set
        {
            if (string.Equals(_mapCharacter, value, StringComparison.Ordinal))
            {
                return;
            }

            _mapCharacter = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("map_image_tip")]
    public string MapImageTip
    {
        get => _mapImageTip;
        set
        {
            if (string.Equals(_mapImageTip, value, StringComparison.Ordinal))
            {
                return;
            }

            _mapImageTip = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("background_image_card")]
    public string BackgroundImageCard
    {
        get => _backgroundImageCard;
        set
        {
            if (string.Equals(_backgroundImageCard, value, StringComparison.Ordinal))
            {
                return;
            }

            _backgroundImageCard = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("primary_color")]
    public string PrimaryColor
    {
        // Because the getter substitutes the default, serializing an instance whose field was
        // never set still writes "#06AED4" for primary_color.
        get => _primaryColor ?? PrimaryColorHex;
        set
        {
            // The guard compares the raw field, not the getter, so assigning "#06AED4" while the
            // field is null still raises events even though the read value stays the same.
            if (string.Equals(_primaryColor, value, StringComparison.Ordinal))
            {
                return;
            }

            _primaryColor = value;
            // BrushPrimaryColor is derived from PrimaryColor, so its bindings must be told to
            // refresh too.
            OnPropertyChanged(nameof(BrushPrimaryColor));
            OnPropertyChanged();
        }
    }

    [JsonProperty("secondary_color")]
    public string SecondaryColor
    {
        get => _secondaryColor ?? SecondaryColorHex;
        set
        {
            if (string.Equals(_secondaryColor, value, StringComparison.Ordinal))
            {
                return;
            }

            _secondaryColor = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("light_color")]
    public string LightColor
    {
        get => _lightColor ?? LightColorHex;
        set
        {
            if (string.Equals(_lightColor, value, StringComparison.Ordinal))
            {
                return;
            }

            _lightColor = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("course_maps")]
    public string CourseMaps
    {
        get => _courseMaps;
        set
        {
            if (string.Equals(_courseMaps, value, StringComparison.Ordinal))
            {
                return;
            }

            _courseMaps = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("maps_progress")]
    public int MapsProgress
    {
        get => _mapsProgress;
        set
        {
            if (_mapsProgress == value)
            {
                return;
            }

            _mapsProgress = value;
            // Progress divides this value by TotalMaps, so a change to either operand must
            // announce Progress.
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged();
        }
    }

    [JsonProperty("total_maps")]
    public int TotalMaps
    {
        get => _totalMaps;
        set
        {
            if (_totalMaps == value)
            {
                return;
            }

            _totalMaps = value;
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged();
        }
    }

    [JsonProperty("premium")]
    public bool Premium
    {
        get => _premium;
        set
        {
            if (_premium == value)
            {
                return;
            }

            _premium = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("new_maps")]
    public bool NewMaps
    {
        get => _newMaps;
        set
        {
            if (_newMaps == value)
            {
                return;
            }

            _newMaps = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("is_initial")]
    public bool Initial
    {
        get => _initial;
        set
        {
            if (_initial == value)
            {
                return;
            }

            _initial = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("order")]
    public int Order
    {
        get => _order;
        set
        {
            if (_order == value)
            {
                return;
            }

            _order = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("available")]
    public bool Available
    {
        get => _available;
        set
        {
            if (_available == value)
            {
                return;
            }

            _available = value;
            // Transformations switches between grayscale and none based on Available, so image
            // bindings need a refresh here.
            OnPropertyChanged(nameof(Transformations));
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public bool PremiumBlocked
    {
        get => _premiumBlocked;
        set
        {
            if (_premiumBlocked == value)
            {
                return;
            }

            _premiumBlocked = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("user_category_feedback")]
    public CategoryFeedbackModel UserCategoryFeedback
    {
        get => _userCategoryFeedback;
        set
        {
            // The static object.Equals is null-safe and uses reference equality unless
            // CategoryFeedbackModel overrides Equals, so assigning an equal-looking new instance
            // can still raise a change.
            if (Equals(_userCategoryFeedback, value))
            {
                return;
            }

            _userCategoryFeedback = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("generic")]
    public bool Generic
    {
        get => _generic;
        set
        {
            if (_generic == value)
            {
                return;
            }

            _generic = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Newtonsoft consults DefaultValue only under a DefaultValueHandling setting; the attribute
    /// itself never assigns the field, which already starts at 0.
    /// </summary>
    [DefaultValue(0)]
    [JsonProperty("total_activities")]
    public int TotalActivities
    {
        get => _totalActivities;
        set
        {
            if (_totalActivities == value)
            {
                return;
            }

            _totalActivities = value;
            OnPropertyChanged();
        }
    }

    [DefaultValue(0)]
    [JsonProperty("total_new_activities")]
    public int TotalNewActivities
    {
        get => _totalNewActivities;
        set
        {
            if (_totalNewActivities == value)
            {
                return;
            }

            _totalNewActivities = value;
            OnPropertyChanged();
        }
    }

    [JsonProperty("current_map_name")]
    public string CurrentMapName
    {
        get => _currentMapName;
        set
        {
            if (string.Equals(_currentMapName, value, StringComparison.Ordinal))
            {
                return;
            }

            _currentMapName = value;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public CoupleQuizModel CoupleQuiz
    {
        get => _coupleQuiz;
        set
        {
            if (Equals(_coupleQuiz, value))
            {
                return;
            }

            _coupleQuiz = value;
            OnPropertyChanged();
        }
    }

    [DefaultValue(true)]
    [JsonIgnore]
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value)
            {
                return;
            }

            _isBusy = value;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public List<ITransformation> Transformations
    {
        get
        {
            // Returning null means no transformation is applied; an unavailable category gets a
            // new single-item grayscale list on each read.
            if (Available)
            {
                return null;
            }

            return new List<ITransformation>
            {
                new GrayscaleTransformation()
            };
        }
    }

    [JsonIgnore]
    public List<GenericModel> BenefitsList
    {
        get
        {
            var result = new List<GenericModel>();
            // A null Benefits yields an empty list, whereas an empty string yields one item with
            // an empty Value.
            if (Benefits == null)
            {
                return result;
            }

            // Split tries separators in array order at each position, so "\r\n" is consumed as one
            // break before "\r" can match; "A\r\nB" gives two items, not three.
            // StringSplitOptions.None keeps blank lines, so "A\n\nB" gives "A", "" and "B".
            var items = Benefits.Split(new[]
            {
                "\r\n",
                "\r",
                "\n"
            }, StringSplitOptions.None);

            // Id is the zero-based line index, so the three items above get Ids 0, 1 and 2.
            result.AddRange(items.Select((t, i) => new GenericModel
            {
                Id = i,
                Value = t
            }));

            return result;
        }
    }

    [JsonIgnore]
    public float Progress => (float)MapsProgress / TotalMaps;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters pass a name explicitly
    /// only when announcing a dependent property.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    [JsonIgnore]
    public Microsoft.Maui.Graphics.Color BrushPrimaryColor =>
        Microsoft.Maui.Graphics.Color.FromArgb("#66" + PrimaryColor.Substring(1, 6));
}
