/*
 * Holds one post as read from JSON through Newtonsoft.Json attributes, and tells bound UI about
 * changes through INotifyPropertyChanged. Each setter compares the incoming value with its backing
 * field and returns early when they match, so PropertyChanged is raised only for real changes.
 * IsLock is computed from the current session's user, Free and IsBusy, and has no backing field.
 * Because of that, the Free and IsBusy setters also raise a change for IsLock. The only state
 * shared beyond this instance is the session read through LocalEnv.Instance.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Libraries.Session;

namespace velvivan.Models.Posts
{
    public class PostModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged with the changed property's name; an assignment equal to the
        /// current value raises nothing.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private int _id;

        [JsonProperty("id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Sender is just this; the early return below means assigning the same id again
                // leaves handlers silent.
                PostModel Sender = this;
                if (_id == value)
                    return;
                this._id = value;
                Sender.OnPropertyChanged();
            }
        }

        private string _guid;

        [JsonProperty("guid")]
        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                PostModel Sender = this;
                // Ordinal comparison is case- and culture-sensitive, so changing "a" to "A" counts
                // as a change, while null to null does not.
                if (string.Equals(_guid, value, StringComparison.Ordinal))
                    return;
                this._guid = value;
                Sender.OnPropertyChanged();
            }
        }

        private string _title;

        [JsonProperty("title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                PostModel Sender = this;
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                this._title = value;
                Sender.OnPropertyChanged();
            }
        }

        private string _image;

        [JsonProperty("image")]
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                PostModel Sender = this;
                if (string.Equals(_image, value, StringComparison.Ordinal))
                    return;
                this._image = value;
                Sender.OnPropertyChanged();
            }
        }

        private PostTypeEnum? _type;

        [JsonProperty("type")]
        public PostTypeEnum? Type
        {
            get
            {
                return _type;
            }
            set
            {
                PostModel Sender = this;
                // Nullable.Equals treats two nulls as equal and a null versus a value as
                // different, so clearing an unset Type raises nothing.
                if (Nullable.Equals(_type, value))
                    return;
                _type = value;
                Sender.OnPropertyChanged();
            }
        }

        private CategoryModel _category;

        [JsonProperty("category")]
        public CategoryModel Category
        {
            get
            {
                return _category;
            }
            set
            {
                PostModel Sender = this;
                // object.Equals falls back to reference equality unless CategoryModel overrides
                // Equals, so a freshly deserialized category with the same contents may still
                // raise a change.
                if (object.Equals((object)_category, (object)value))
                    return;
                this._category = value;
                // The explicit name matches what CallerMemberName would supply here.
                Sender.OnPropertyChanged("Category");
            }
        }

        private bool _new;

        [JsonProperty("new")]
        public bool New
        {
            get
            {
                return _new;
            }
            set
            {
                PostModel Sender = this;
                // For bools, the check means only a true/false flip raises an event.
                if (_new == value)
                    return;
                this._new = value;
                Sender.OnPropertyChanged("New");
            }
        }

        private bool _free;

        [JsonProperty("free")]
        public bool Free
        {
            get
            {
                return _free;
            }
            set
            {
                PostModel Sender = this;
                if (_free == value)
                    return;
                this._free = value;
                // IsLock reads Free but has no setter, so without this call bindings on IsLock
                // would keep showing the old lock state after Free changes.
                Sender.OnPropertyChanged("IsLock");
                Sender.OnPropertyChanged();
            }
        }

        private string _content;

        [JsonProperty("content")]
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal))
                    return;

                _content = value;
                OnPropertyChanged();
            }
        }

        private string _plainContent;

        /// <summary>
        /// The JSON key differs from the property name, so the attribute is what maps
        /// "plain_content" onto this property.
        /// </summary>
        [JsonProperty("plain_content")]
        public string PlainContent
        {
            get
            {
                return _plainContent;
            }
            set
            {
                if (string.Equals(_plainContent, value, StringComparison.Ordinal))
                    return;

                _plainContent = value;
                OnPropertyChanged();
            }
        }

        private UserModel _owner;

        [JsonProperty("owner")]
        public UserModel Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // Same reference-or-overridden-Equals rule as Category applies to the owner.
                if (object.Equals((object)_owner, (object)value))
                    return;
                _owner = value;
                OnPropertyChanged();
            }
        }

        private string _resource;

        [JsonProperty("resource")]
        public string Resource
        {
            get
            {
                return _resource;
            }
            set
            {
                if (string.Equals(_resource, value, StringComparison.Ordinal))
                    return;

                _resource = value;
                OnPropertyChanged();
            }
        }

        private string _previewResource;

        [JsonProperty("preview_resource")]
        public string PreviewResource
        {
            get
            {
                return _previewResource;
            }
            set
            {
                if (string.Equals(_previewResource, value, StringComparison.Ordinal))
                    return;

                _previewResource = value;
                OnPropertyChanged();
            }
        }

        private string _link;

        [JsonProperty("link")]
        public string Link
        {
            get
            {
                return _link;
            }
            set
            {
                if (string.Equals(_link, value, StringComparison.Ordinal))
                    return;

                _link = value;
                OnPropertyChanged();
            }
        }

        private DateTime? _creationDatetime;

        [JsonProperty("creation_datetime")]
        public DateTime? CreationDatetime
        {
            get
            {
                return _creationDatetime;
            }
            set
            {
                // Two null timestamps compare equal, so resetting an empty date raises no event.
                if (Nullable.Equals(_creationDatetime, value))
                    return;

                _creationDatetime = value;
                OnPropertyChanged();
            }
        }

        private string _duration;

        [JsonProperty("duration")]
        public string Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                PostModel Sender = this;
                if (string.Equals(_duration, value, StringComparison.Ordinal))
                    return;
                this._duration = value;
                Sender.OnPropertyChanged();
            }
        }

        private string _previewDuration;

        [JsonProperty("preview_duration")]
        public string PreviewDuration
        {
            get
            {
                return _previewDuration;
            }
            set
            {
                PostModel Sender = this;
                if (string.Equals(_previewDuration, value, StringComparison.Ordinal))
                    return;
                this._previewDuration = value;
                Sender.OnPropertyChanged();
            }
        }

        private bool _isSaved;

        [JsonProperty("is_saved")]
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }
            set
            {
                if (_isSaved == value)
                    return;

                _isSaved = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When called with no argument, CallerMemberName fills in the calling property's name,
        /// e.g. "Content" from the Content setter. The ?. makes this a no-op when nothing is
        /// subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        private bool _isBusy;

        /// <summary>
        /// JsonIgnore keeps this UI-only flag out of serialization, so it is not read from the
        /// server payload.
        /// </summary>
        [JsonIgnore]
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                PostModel Sender = this;
                if (_isBusy == value)
                    return;
                this._isBusy = value;
                // IsLock depends on IsBusy too, so it is refreshed here just as in the Free
                // setter.
                Sender.OnPropertyChanged("IsLock");
                Sender.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nothing raises IsLock when the session user or their premium status changes; only the
        /// Free and IsBusy setters do. Bindings may lag after a login or upgrade until one of those
        /// changes.
        /// </summary>
        [JsonIgnore]
        public bool IsLock
        {
            get
            {
                // The user is read on every get rather than cached, so each evaluation reflects
                // the session at that moment.
                UserModel User = LocalEnv.Instance.CurrentSession.User;
                // Worked cases: a non-premium user, Free false and IsBusy false gives true
                // (locked). The same with IsBusy true gives false, which hides the lock while
                // busy. A premium user, a free post or no user at all gives false.
                if (User != null && !User.IsPremium && !Free)
                    return !IsBusy;
                return false;
            }
        }
    }
}
