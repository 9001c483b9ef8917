/*
 * Holds one notification as delivered to a user, filled from JSON through the Newtonsoft property
 * names and bindable through INotifyPropertyChanged. Each setter stores a value only when it
 * differs from the current one. It then raises PropertyChanged for itself and for every computed
 * display property that reads it. Three computed texts fill the linked notification's templates
 * with TitleProps through Utils.FormatFromDictionary, and a fourth turns the creation time into
 * relative text in the session user's language. Those getters catch any exception, report it to
 * App Center Crashes and the app log, and return null instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Timeago;
using velvivan.Libraries.Session;

namespace velvivan.Models.Notification
{
    public class UserInAppNotification : INotifyPropertyChanged
    {
        private int id;
        private string _guid;
        private InAppNotification _inAppNotification;
        private bool _new;
        private int? instanceId;
        private int? coupleInstanceId;
        private string url;
        private string primaryImage;
        private string secondaryImage;
        private string color;
        private NotificationStatesEnum state;
        private DateTime? expirationDatetime;
        private Dictionary<string, object> titleProps;
        private Dictionary<string, object> descriptionProps;
        private DateTime creationDatetime;

        /// <summary>
        /// Raised once per affected property name; a single setter call can raise it up to five
        /// times, with the derived names raised before the property's own name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty("id")]
        public int Id
        {
            get { return id; }
            set
            {
                // The derived getters read Id only to build their error messages, not their
                // values, but their change notices are still raised here.
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged(nameof(CreationDatetimeString));
                    OnPropertyChanged(nameof(TextFormatted));
                    OnPropertyChanged(nameof(ExecutedTextFormatted));
                    OnPropertyChanged(nameof(ExpiredTextTextFormatted));
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        [JsonProperty("guid")]
        public string Guid
        {
            get { return _guid; }
            set
            {
                // Ordinal comparison treats two nulls as equal, so assigning null to an
                // already-null Guid raises nothing.
                if (!string.Equals(_guid, value, StringComparison.Ordinal))
                {
                    _guid = value;
                    OnPropertyChanged(nameof(Guid));
                }
            }
        }

        [JsonProperty("in_app_notification")]
        public InAppNotification InAppNotification
        {
            get { return _inAppNotification; }
            set
            {
                // The static object.Equals returns true when both are null; otherwise it calls the
                // stored instance's Equals, so what counts as a change depends on how
                // InAppNotification defines equality.
                if (!Equals(_inAppNotification, value))
                {
                    _inAppNotification = value;
                    // All three template texts come from this object, so replacing it invalidates
                    // all of them.
                    OnPropertyChanged(nameof(TextFormatted));
                    OnPropertyChanged(nameof(ExecutedTextFormatted));
                    OnPropertyChanged(nameof(ExpiredTextTextFormatted));
                    OnPropertyChanged(nameof(InAppNotification));
                }
            }
        }

        [JsonProperty("new")]
        public bool New
        {
            get { return _new; }
            set
            {
                if (_new != value)
                {
                    _new = value;
                    OnPropertyChanged(nameof(New));
                }
            }
        }

        [JsonProperty("instance_id")]
        public int? InstanceId
        {
            get { return instanceId; }
            set
            {
                // Lifted nullable comparison: null to 5 counts as a change, null to null does not.
                if (instanceId != value)
                {
                    instanceId = value;
                    OnPropertyChanged(nameof(InstanceId));
                }
            }
        }

        [JsonProperty("couple_instance_id")]
        public int? CoupleInstanceId
        {
            get { return coupleInstanceId; }
            set
            {
                if (coupleInstanceId != value)
                {
                    coupleInstanceId = value;
                    OnPropertyChanged(nameof(CoupleInstanceId));
                }
            }
        }

        [JsonProperty("url")]
        public string Url
        {
            get { return url; }
            set
            {
                // The same ordinal, null-tolerant comparison guards Url, PrimaryImage,
                // SecondaryImage and Color.
                if (!string.Equals(url, value, StringComparison.Ordinal))
                {
                    url = value;
                    OnPropertyChanged(nameof(Url));
                }
            }
        }

        [JsonProperty("primary_image")]
        public string PrimaryImage
        {
            get { return primaryImage; }
            set
            {
                if (!string.Equals(primaryImage, value, StringComparison.Ordinal))
                {
                    primaryImage = value;
                    OnPropertyChanged(nameof(PrimaryImage));
                }
            }
        }

        [JsonProperty("secondary_image")]
        public string SecondaryImage
        {
            get { return secondaryImage; }
            set
            {
                if (!string.Equals(secondaryImage, value, StringComparison.Ordinal))
                {
                    secondaryImage = value;
                    OnPropertyChanged(nameof(SecondaryImage));
                }
            }
        }

        [JsonProperty("color")]
        public string Color
        {
            get { return color; }
            set
            {
                if (!string.Equals(color, value, StringComparison.Ordinal))
                {
                    color = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        [JsonProperty("state")]
        public NotificationStatesEnum State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        [JsonProperty("expiration_datetime")]
        public DateTime? ExpirationDatetime
        {
            get { return expirationDatetime; }
            set
            {
                // Compares presence first, then the DateTime values; null to null raises nothing.
                if (expirationDatetime != value)
                {
                    expirationDatetime = value;
                    OnPropertyChanged(nameof(ExpirationDatetime));
                }
            }
        }

        [JsonProperty("title_props")]
        public Dictionary<string, object> TitleProps
        {
            get { return titleProps; }
            set
            {
                // Dictionary does not override Equals, so this is a reference check: assigning a
                // new dictionary with identical entries raises events, while editing the current
                // dictionary in place raises none and leaves the formatted texts stale for
                // bindings.
                if (!Equals(titleProps, value))
                {
                    titleProps = value;
                    // Every formatted text fills its placeholders from TitleProps, so each one is
                    // re-raised.
                    OnPropertyChanged(nameof(TextFormatted));
                    OnPropertyChanged(nameof(ExecutedTextFormatted));
                    OnPropertyChanged(nameof(ExpiredTextTextFormatted));
                    OnPropertyChanged(nameof(TitleProps));
                }
            }
        }

        [JsonProperty("description_props")]
        public Dictionary<string, object> DescriptionProps
        {
            get { return descriptionProps; }
            set
            {
                // Reference check as for TitleProps; nothing here reads DescriptionProps, so only
                // its own name is raised.
                if (!Equals(descriptionProps, value))
                {
                    descriptionProps = value;
                    OnPropertyChanged(nameof(DescriptionProps));
                }
            }
        }

        [JsonProperty("creation_datetime")]
        public DateTime CreationDatetime
        {
            get { return creationDatetime; }
            set
            {
                // DateTime equality compares ticks only, so a value that differs solely in Kind is
                // not treated as a change.
                if (creationDatetime != value)
                {
                    creationDatetime = value;
                    // The relative-time text is recomputed on every read, but bindings only
                    // re-read it when this notice fires; nothing here raises it again as time
                    // passes.
                    OnPropertyChanged(nameof(CreationDatetimeString));
                    OnPropertyChanged(nameof(CreationDatetime));
                }
            }
        }

        [JsonIgnore]
        public string CreationDatetimeString
        {
            get
            {
                try
                {
                    // User.Language is used first, falling back to the culture's two-letter code.
                    // With no user, both sides are null and null is passed as the language. A user
                    // with a null LanguageCulture and no Language throws, which the catch turns
                    // into a null result.
                    return Timeago.Format(CreationDatetime, LocalEnv.Instance.CurrentSession.User?.Language ?? LocalEnv.Instance.CurrentSession.User?.LanguageCulture.TwoLetterISOLanguageName);
                }
                catch (Exception ex)
                {
                    // Only the inner message is copied into the new exception, so the reported
                    // error carries the notification Id but not the original stack trace.
                    Exception e = new Exception($"Error formatting CreationDatetimeString for UserInAppNotification '{Id}': {ex.Message}");
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error(e.Message);
                    // Returning null keeps a bad template or culture from breaking the binding;
                    // the UI simply shows nothing.
                    return null;
                }
            }
        }

        [JsonIgnore]
        public string TextFormatted
        {
            get
            {
                try
                {
                    // Both the template and TitleProps must be present; if either is null the
                    // result is null without calling the formatter.
                    return InAppNotification?.Text != null && TitleProps != null ? Utils.FormatFromDictionary(InAppNotification.Text, TitleProps) : null;
                }
                catch (Exception ex)
                {
                    Exception e = new Exception($"Error formatting TextFormatted for UserInAppNotification '{Id}': {ex.Message}");
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error(e.Message);
                    return null;
                }
            }
        }

        [JsonIgnore]
        public string ExecutedTextFormatted
        {
            get
            {
                try
                {
                    // Same rule as TextFormatted, applied to the ExecutedText template and still
                    // filled from TitleProps.
                    return InAppNotification?.ExecutedText != null && TitleProps != null ? Utils.FormatFromDictionary(InAppNotification.ExecutedText, TitleProps) : null;
                }
                catch (Exception ex)
                {
                    Exception e = new Exception($"Error formatting ExecutedTextFormatted for UserInAppNotification '{Id}': {ex.Message}");
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error(e.Message);
                    return null;
                }
            }
        }

        [JsonIgnore]
        public string ExpiredTextTextFormatted
        {
            get
            {
                try
                {
                    // Same rule applied to the ExpiredText template, also filled from TitleProps
                    // rather than DescriptionProps.
                    return InAppNotification?.ExpiredText != null && TitleProps != null ? Utils.FormatFromDictionary(InAppNotification.ExpiredText, TitleProps) : null;
                }
                catch (Exception ex)
                {
                    Exception e = new Exception($"Error formatting ExpiredTextTextFormatted for UserInAppNotification '{Id}': {ex.Message}");
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error(e.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Every caller in this class passes the name explicitly through nameof, so
        /// CallerMemberName only applies when a caller leaves it out.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // The null-conditional call makes raising with no subscribers a no-op. Handlers run
            // synchronously on the setter's thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
