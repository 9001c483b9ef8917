/*
 * A bindable user record filled from JSON through the Newtonsoft property names. Each setter
 * stores a new value only when it differs from the current one, then raises PropertyChanged for
 * itself and for every computed property that reads it. The computed properties are marked
 * JsonIgnore, so they are never serialized; they derive avatar images, the partner's name, premium
 * flags, dating state and culture from stored fields and the nested couple record. The
 * deserializer goes through the same setters, so populating an instance fires an event for each
 * incoming value that differs from the field's initial value. When a computed body changes, the
 * dependency notifications must change with it.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.ComponentModel;
using velvivan.Constants.Enums;

namespace velvivan.Models.User;

public class UserModel : INotifyPropertyChanged
{
    private int id;
    [JsonProperty("id")]
    public int Id
    {
        get => id;
        set
        {
            // The guard keeps bindings from refreshing when the same value is assigned again, such
            // as when the same id is deserialized twice.
            if (id == value) return;
            id = value;
            OnPropertyChanged();
        }
    }

    private AvatarModel avatar;
    [JsonProperty("avatar")]
    public AvatarModel Avatar
    {
        get => avatar;
        set
        {
            // The static object.Equals treats two nulls as equal and otherwise defers to
            // AvatarModel's own Equals. A new instance with identical data therefore counts as a
            // change unless that type overrides equality.
            if (Equals(avatar, value)) return;
            avatar = value;
            // UserAvatar reads Avatar.Image, so it must be refreshed here. Changing Image on the
            // existing avatar object in place raises nothing on this model.
            OnPropertyChanged(nameof(UserAvatar));
            OnPropertyChanged();
        }
    }

    private string username;
    [JsonProperty("username")]
    public string Username
    {
        get => username;
        set
        {
            // The comparison is ordinal, so a case-only edit such as "ann" to "Ann" still counts
            // as a change and notifies.
            if (string.Equals(username, value, StringComparison.Ordinal)) return;
            username = value;
            OnPropertyChanged();
        }
    }

    private string firstName;
    [JsonProperty("first_name")]
    public string FirstName
    {
        get => firstName;
        set
        {
            if (string.Equals(firstName, value, StringComparison.Ordinal)) return;
            firstName = value;
            OnPropertyChanged();
        }
    }

    private string lastName;
    [JsonProperty("last_name")]
    public string LastName
    {
        get => lastName;
        set
        {
            if (string.Equals(lastName, value, StringComparison.Ordinal)) return;
            lastName = value;
            OnPropertyChanged();
        }
    }

    private string email;
    [JsonProperty("email")]
    public string Email
    {
        get => email;
        set
        {
            if (string.Equals(email, value, StringComparison.Ordinal)) return;
            email = value;
            OnPropertyChanged();
        }
    }

    private DateTime? dateOfBirth;
    [JsonProperty("date_of_birth")]
    public DateTime? DateOfBirth
    {
        get => dateOfBirth;
        set
        {
            // Nullable.Equals counts two nulls as equal, while null against any date counts as
            // different and raises the event.
            if (Nullable.Equals(dateOfBirth, value)) return;
            dateOfBirth = value;
            OnPropertyChanged();
        }
    }

    private string country;
    [JsonProperty("country")]
    public string Country
    {
        get => country;
        set
        {
            if (string.Equals(country, value, StringComparison.Ordinal)) return;
            country = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Gender is kept as a raw nullable integer rather than an enum, so its meaning comes from the
    /// JSON payload values.
    /// </summary>
    private int? gender;
    [JsonProperty("gender")]
    public int? Gender
    {
        get => gender;
        set
        {
            if (Nullable.Equals(gender, value)) return;
            gender = value;
            OnPropertyChanged();
        }
    }

    private string genderOtherText;
    [JsonProperty("gender_other_text")]
    public string GenderOtherText
    {
        get => genderOtherText;
        set
        {
            if (string.Equals(genderOtherText, value, StringComparison.Ordinal)) return;
            genderOtherText = value;
            OnPropertyChanged();
        }
    }

    private int? couple;
    [JsonProperty("couple")]
    public int? Couple
    {
        get => couple;
        set
        {
            if (Nullable.Equals(couple, value)) return;
            couple = value;
            OnPropertyChanged();
        }
    }
    
    private CoupleModel coupleInfo;
    [JsonProperty("couple_info")]
    public CoupleModel CoupleInfo
    {
        get => coupleInfo;
        set
        {
            if (Equals(coupleInfo, value)) return;
            coupleInfo = value;
            // Six computed properties read CoupleInfo, and each is named here so bindings re-read
            // them. Edits made inside the existing CoupleInfo object do not pass through this
            // setter, so they refresh none of these properties.
            OnPropertyChanged(nameof(CoupleName));
            OnPropertyChanged(nameof(CoupleImage));
            OnPropertyChanged(nameof(IsCouple));
            OnPropertyChanged(nameof(IsCoupleDating));
            OnPropertyChanged(nameof(IsPremium));
            OnPropertyChanged(nameof(IsRealPremium));
            OnPropertyChanged();
        }
    }

    private CoupleDetailModel coupleDetail;
    [JsonProperty("couple_detail")]
    public CoupleDetailModel CoupleDetail
    {
        get => coupleDetail;
        set
        {
            if (Equals(coupleDetail, value)) return;
            coupleDetail = value;
            // CoupleDetail only affects IsCoupleDating while CoupleInfo is set. The event still
            // fires when there is no partner and simply yields the same result.
            OnPropertyChanged(nameof(IsCoupleDating));
            OnPropertyChanged();
        }
    }
    
    private CoupleStateEnum? coupleState;
    [JsonProperty("couple_state")]
    public CoupleStateEnum? CoupleState
    {
        get => coupleState;
        set
        {
            if (Nullable.Equals(coupleState, value)) return;
            coupleState = value;
            // The user's own CoupleState only decides IsCoupleDating when CoupleInfo is null.
            OnPropertyChanged(nameof(IsCoupleDating));
            OnPropertyChanged();
        }
    }
    
    private string invitationCode;
    [JsonProperty("invitation_code")]
    public string InvitationCode
    {
        get => invitationCode;
        set
        {
            if (string.Equals(invitationCode, value, StringComparison.Ordinal)) return;
            invitationCode = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Feels starts at 0 rather than null, so a new instance reports 0 before any data arrives. A
    /// JSON null then counts as a change and notifies.
    /// </summary>
    private int? feels = 0;
    [JsonProperty("feels")]
    public int? Feels
    {
        get => feels;
        set
        {
            if (Nullable.Equals(feels, value)) return;
            feels = value;
            OnPropertyChanged();
        }
    }

    private bool premiumStatus;
    [JsonProperty("premium_status")]
    public bool PremiumStatus 
    {
        get => premiumStatus;
        set
        {
            // No computed property reads PremiumStatus, so only its own change is raised.
            if (premiumStatus == value) return;
            premiumStatus = value;
            OnPropertyChanged();
        }
    }
    
    private bool premium;
    [JsonProperty("premium")]
    public bool Premium 
    {
        get => premium;
        set
        {
            if (premium == value) return;
            premium = value;
            // Premium feeds both IsPremium and IsRealPremium, so both are notified.
            OnPropertyChanged(nameof(IsPremium));
            OnPropertyChanged(nameof(IsRealPremium));
            OnPropertyChanged();
        }
    }
    
    private bool premiumFree;
    [JsonProperty("premium_free")]
    public bool PremiumFree 
    {
        get => premiumFree;
        set
        {
            if (premiumFree == value) return;
            premiumFree = value;
            // Only IsPremium is notified here, because IsRealPremium ignores the free-premium
            // flags.
            OnPropertyChanged(nameof(IsPremium));
            OnPropertyChanged();
        }
    }
    
    private int spinsRemaining;
    [JsonProperty("spins_remaining")]
    public int SpinsRemaining 
    {
        get => spinsRemaining;
        set
        {
            if (spinsRemaining == value) return;
            spinsRemaining = value;
            OnPropertyChanged();
        }
    }
    
    private bool isNoaAvailable;
    [JsonProperty("is_noa_available")]
    public bool IsNoaAvailable 
    {
        get => isNoaAvailable;
        set
        {
            if (isNoaAvailable == value) return;
            isNoaAvailable = value;
            OnPropertyChanged();
        }
    }
    
    private DateTime? lastFeelsDaily;
    [JsonProperty("last_feels_daily")]
    public DateTime? LastFeelsDaily  
    {
        get => lastFeelsDaily;
        set
        {
            if (Nullable.Equals(lastFeelsDaily, value)) return;
            lastFeelsDaily = value;
            OnPropertyChanged();
        }
    }
    
    private DateTime? lastFreeRouletteSpin;
    [JsonProperty("last_free_roulette_spin")]
    public DateTime? LastFreeRouletteSpin  
    {
        get => lastFreeRouletteSpin;
        set
        {
            if (Nullable.Equals(lastFreeRouletteSpin, value)) return;
            lastFreeRouletteSpin = value;
            OnPropertyChanged();
        }
    }
    
    private DateTime? lastFreeFeelUDate;
    [JsonProperty("last_free_feel_u_date")]
    public DateTime? LastFreeFeelUDate  
    {
        get => lastFreeFeelUDate;
        set
        {
            if (Nullable.Equals(lastFreeFeelUDate, value)) return;
            lastFreeFeelUDate = value;
            OnPropertyChanged();
        }
    }
    
    private int pendingNotifications;
    [JsonProperty("pending_notifications")]
    public int PendingNotifications 
    {
        get => pendingNotifications;
        set
        {
            if (pendingNotifications == value) return;
            pendingNotifications = value;
            // IsPendingNotifications is notified on every count change, even though its value only
            // flips when the count crosses zero, such as going from 0 to 1.
            OnPropertyChanged(nameof(IsPendingNotifications));
            OnPropertyChanged();
        }
    }
    
    private bool isSendNotifications;
    [JsonProperty("is_send_notifications")]
    public bool IsSendNotifications 
    {
        get => isSendNotifications;
        set
        {
            if (isSendNotifications == value) return;
            isSendNotifications = value;
            OnPropertyChanged();
        }
    }
    
    private string registrationId;
    [JsonProperty("registration_id")]
    public string RegistrationId
    {
        get => registrationId;
        set
        {
            if (string.Equals(registrationId, value, StringComparison.Ordinal)) return;
            registrationId = value;
            OnPropertyChanged();
        }
    }
    
    private string language;
    [JsonProperty("language")]
    public string Language
    {
        get => language;
        set
        {
            if (string.Equals(language, value, StringComparison.Ordinal)) return;
            language = value;
            // LanguageCulture builds its culture from this string, so it is notified whenever the
            // language code changes.
            OnPropertyChanged(nameof(LanguageCulture));
            OnPropertyChanged();
        }
    }
    
    private bool isRateTheApp;
    [JsonProperty("is_rate_the_app")]
    public bool IsRateTheApp
    {
        get => isRateTheApp;
        set
        {
            if (isRateTheApp == value) return;
            isRateTheApp = value;
            OnPropertyChanged();
        }
    }
    
    private int? coupleRating;
    [JsonProperty("couple_rating")]
    public int? CoupleRating
    {
        get => coupleRating;
        set
        {
            if (Nullable.Equals(coupleRating, value)) return;
            coupleRating = value;
            OnPropertyChanged();
        }
    }
    
    private VelvivanDiscoverEnum? velvivanDiscover;
    [JsonProperty("velvivan_discover")]
    public VelvivanDiscoverEnum? VelvivanDiscover
    {
        get => velvivanDiscover;
        set
        {
            if (Nullable.Equals(velvivanDiscover, value)) return;
            velvivanDiscover = value;
            OnPropertyChanged();
        }
    }
    
    private string velvivanDiscoverOtherText;
    [JsonProperty("velvivan_discover_other_text")]
    public string VelvivanDiscoverOtherText
    {
        get => velvivanDiscoverOtherText;
        set
        {
            if (string.Equals(velvivanDiscoverOtherText, value, StringComparison.Ordinal)) return;
            velvivanDiscoverOtherText = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// The field is a non-nullable enum, so if the JSON omits it, the enum's default value stays
    /// and no event is raised.
    /// </summary>
    private RegisterTypeEnum registerType;
    [JsonProperty("register_type")]
    public RegisterTypeEnum RegisterType
    {
        get => registerType;
        set
        {
            if (registerType == value) return;
            registerType = value;
            OnPropertyChanged();
        }
    }
    
    private bool iqAvailable;
    [JsonProperty("iq_available")]
    public bool IQAvailable 
    {
        get => iqAvailable;
        set
        {
            if (iqAvailable == value) return;
            iqAvailable = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// The field is non-nullable, so an absent date leaves DateTime.MinValue in place.
    /// </summary>
    private DateTime dateJoined;
    [JsonProperty("date_joined")]
    public DateTime DateJoined
    {
        get => dateJoined;
        set
        {
            // DateTime equality compares ticks only, so assigning the same instant with a
            // different Kind does not notify.
            if (DateTime.Equals(dateJoined, value)) return;
            dateJoined = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A new CultureInfo is built on every read from the language code. A null code falls back to
    /// the thread's current culture, and a name that .NET does not recognise throws
    /// CultureNotFoundException.
    /// </summary>
    [JsonIgnore]
    public System.Globalization.CultureInfo LanguageCulture =>
        (Language != null) ? new System.Globalization.CultureInfo(Language) : System.Globalization.CultureInfo.CurrentCulture;

    /// <summary>
    /// When no avatar object exists, a bundled default image name is returned; otherwise the
    /// avatar's Image value is returned as is, including null.
    /// </summary>
    [JsonIgnore]
    public string UserAvatar => (Avatar == null)
        ? "avatar_user_default.svg"
        : Avatar.Image;

    /// <summary>
    /// With no partner, the localized "InviteCouple" text is shown in place of a name. Otherwise
    /// the partner's first name is shown, which may itself be null.
    /// </summary>
    [JsonIgnore]
    public string CoupleName =>
        (CoupleInfo == null) ? Libraries.i18n.Translate.Text("InviteCouple") : CoupleInfo?.FirstName;
    
    /// <summary>
    /// There are three cases: no partner gives one default image, a partner without an avatar gives
    /// the user default image, and otherwise the partner's avatar image is used.
    /// </summary>
    [JsonIgnore]
    public string CoupleImage => (CoupleInfo == null)
        ? "avatar_default.svg"
        : ((CoupleInfo.Avatar == null)
            ? "avatar_user_default.svg"
            : CoupleInfo.Avatar.Image);

    [JsonIgnore]
    public bool IsCouple => CoupleInfo != null;

    /// <summary>
    /// Any of four flags grants premium. For example, a user with Premium and PremiumFree both
    /// false, whose partner has PremiumFree true, gets true.
    /// </summary>
    [JsonIgnore]
    public bool IsPremium => (CoupleInfo == null)
        ? Premium || PremiumFree
        : Premium || PremiumFree || CoupleInfo.Premium || CoupleInfo.PremiumFree;

    /// <summary>
    /// Only paid premium counts here, for the user or the partner. In the same example as
    /// IsPremium, where only the partner's PremiumFree is true, the result is false.
    /// </summary>
    [JsonIgnore]
    public bool IsRealPremium => (CoupleInfo == null) 
        ? Premium 
        : Premium || CoupleInfo.Premium;
    
    /// <summary>
    /// With a partner, the state comes from CoupleDetail; if CoupleDetail is null, the lifted
    /// comparison with a null state yields false. Without a partner, the user's own CoupleState
    /// decides.
    /// </summary>
    [JsonIgnore]
    public bool IsCoupleDating => IsCouple
        ? CoupleDetail?.CoupleState == CoupleStateEnum.Dating
        : CoupleState == CoupleStateEnum.Dating;

    [JsonIgnore]
    public bool IsPendingNotifications => PendingNotifications > 0;
    
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling setter's property name, so the bare calls announce
    /// their own property. Computed properties have no setter and must be named explicitly.
    /// Handlers run synchronously on the thread that called the setter.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
