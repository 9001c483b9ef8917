/*
 * Holds one product as a bindable object. Each property keeps its value in a private field, and
 * its setter compares the new value with the old one and calls OnPropertyChanged only when they
 * differ, so views bound through INotifyPropertyChanged refresh only on real changes. Properties
 * from Id through ProductPromotion carry Newtonsoft JsonProperty names that map snake_case JSON
 * keys. Properties from Price onward carry the System.Text.Json ignore attribute and hold state
 * set in code, such as price text, selection and busy flags. Notifications run synchronously on
 * whichever thread calls the setter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.ComponentModel;
using Newtonsoft.Json;
using velvivan.Constants.Enums;
using velvivan.Models.ActivitiesTopic;


namespace velvivan.Models.Product
{
    public class ProductModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised from OnPropertyChanged only after the backing field has been updated, so a
        /// handler that reads the property sees the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private int _id;
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                // Id starts at 0, so assigning 0 to a fresh instance raises no event because the
                // guard sees no change.
                if (_id == value)
                    return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _productId;

        [JsonProperty("product_id")]
        public string ProductId
        {
            get => _productId;
            set
            {
                // Ordinal comparison counts strings that differ only in letter case as different,
                // so "abc" to "ABC" raises an event. Two nulls compare equal and raise nothing.
                if (String.Equals(_productId, value, StringComparison.Ordinal))
                    return;
                _productId = value;
                OnPropertyChanged(nameof(ProductId));
            }
        }

        private string _groupId;
        [JsonProperty("group_id")]
        public string GroupId
        {
            get => _groupId;
            set
            {
                if (String.Equals(_groupId, value, StringComparison.Ordinal))
                    return;
                _groupId = value;
                OnPropertyChanged(nameof(GroupId));
            }
        }

        private ProductTypeEnum _productType;
        [JsonProperty("product_type")]
        public ProductTypeEnum ProductType
        {
            get => _productType;
            set
            {
                // Enum values compare by their underlying number. A fresh instance starts at the
                // enum's zero value, so assigning that value first raises nothing.
                if (_productType == value)
                    return;
                _productType = value;
                OnPropertyChanged(nameof(ProductType));
            }
        }

        private int? _amountFeels;
        [JsonProperty("amount_feels")]
        public int? AmountFeels
        {
            get => _amountFeels;
            set
            {
                // This is a lifted comparison on int?: null equals null, but null and 0 differ, so
                // switching AmountFeels from null to 0 raises an event.
                if (_amountFeels == value)
                    return;
                _amountFeels = value;
                OnPropertyChanged(nameof(AmountFeels));
            }
        }

        private string _image;
        [JsonProperty("image")]
        public string Image
        {
            get => _image;
            set
            {
                if (String.Equals(_image, value, StringComparison.Ordinal))
                    return;
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        private bool _isPopular;
        [JsonProperty("is_popular")]
        public bool IsPopular
        {
            get => _isPopular;
            set
            {
                if (_isPopular == value)
                    return;
                _isPopular = value;
                OnPropertyChanged(nameof(IsPopular));
            }
        }

        private bool _isVisible;
        [JsonProperty("is_visible")]
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        private string _token;
        [JsonProperty("token")]
        public string Token
        {
            get => _token;
            set
            {
                if (String.Equals(_token, value, StringComparison.Ordinal))
                    return;
                _token = value;
                OnPropertyChanged(nameof(Token));
            }
        }

        private string _title;
        [JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                if (String.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private string _subtitle;
        [JsonProperty("subtitle")]
        public string Subtitle
        {
            get => _subtitle;
            set
            {
                if (String.Equals(_subtitle, value, StringComparison.Ordinal))
                    return;
                _subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                if (String.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        private ActivityTopicPremium _activityTopicPremium;
        [JsonProperty("activity_topic_premium")]
        public ActivityTopicPremium ActivityTopicPremium
        {
            get => _activityTopicPremium;
            set
            {
                // Static object.Equals returns true when both sides are null or the same
                // reference; otherwise it defers to the instance's Equals. Unless
                // ActivityTopicPremium overrides Equals, a different object with identical
                // contents still counts as a change.
                if (Equals(_activityTopicPremium, value))
                    return;
                _activityTopicPremium = value;
                OnPropertyChanged(nameof(ActivityTopicPremium));
            }
        }

        private int? _userActivityId;
        [JsonProperty("user_activity_id")]
        public int? UserActivityId
        {
            get => _userActivityId;
            set
            {
                if (_userActivityId == value)
                    return;
                _userActivityId = value;
                OnPropertyChanged(nameof(UserActivityId));
            }
        }


        private IEnumerable<ProductPromotionModel> _productPromotion;

        [JsonProperty("product_promotion")]
        public IEnumerable<ProductPromotionModel> ProductPromotion
        {
            get => _productPromotion;
            set
            {
                // For a sequence type that does not override Equals, such as List<T>, assigning a
                // new sequence with the same items raises the event. Adding to or removing from
                // the current sequence raises nothing, because only the reference is compared
                // here.
                if (Equals(_productPromotion, value))
                    return;
                _productPromotion = value;
                OnPropertyChanged(nameof(ProductPromotion));
            }
        }

        /// <summary>
        /// Price is kept as text rather than a number, so it is compared ordinally like the other
        /// strings and holds whatever formatting the caller assigns.
        /// </summary>
        private string _price;
        /// <summary>
        /// The attribute is fully qualified because both imported namespaces define a JsonIgnore
        /// attribute, and an unqualified name would be ambiguous. It tells System.Text.Json to skip
        /// Price and the properties after it. Newtonsoft reads only its own attributes.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string Price
        {
            get => _price;
            set
            {
                if (String.Equals(_price, value, StringComparison.Ordinal))
                    return;
                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        private string _priceText;
        [System.Text.Json.Serialization.JsonIgnore]
        public string PriceText
        {
            get => _priceText;
            set
            {
                if (String.Equals(_priceText, value, StringComparison.Ordinal))
                    return;
                _priceText = value;
                OnPropertyChanged(nameof(PriceText));
            }
        }


        private string _pricePerMonth;
        [System.Text.Json.Serialization.JsonIgnore]
        public string PricePerMonth
        {
            get => _pricePerMonth;
            set
            {
                if (String.Equals(_pricePerMonth, value, StringComparison.Ordinal))
                    return;
                _pricePerMonth = value;
                OnPropertyChanged(nameof(PricePerMonth));
            }
        }

        /// <summary>
        /// Selected is not mapped to any JSON key. When a two-way binding writes back the value it
        /// just read, the guard stops it from raising a second event.
        /// </summary>
        private bool _selected;
        [System.Text.Json.Serialization.JsonIgnore]
        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        private bool _freeTrial;
        [System.Text.Json.Serialization.JsonIgnore]
        public bool FreeTrial
        {
            get => _freeTrial;
            set
            {
                // A guarded bool setter raises at most one event per actual flip, so assigning
                // true twice in a row notifies once.
                if (_freeTrial == value)
                    return;
                _freeTrial = value;
                OnPropertyChanged(nameof(FreeTrial));
            }
        }

        private string _periodFreeTrial;
        [System.Text.Json.Serialization.JsonIgnore]
        public string PeriodFreeTrial
        {
            get => _periodFreeTrial;
            set
            {
                if (String.Equals(_periodFreeTrial, value, StringComparison.Ordinal))
                    return;
                _periodFreeTrial = value;
                OnPropertyChanged(nameof(PeriodFreeTrial));
            }
        }

        private bool _isBusy;
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Bindings observing IsBusy see the change immediately, because OnPropertyChanged
                // runs synchronously inside this setter.
                if (_isBusy == value)
                    return;
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// This field holds a separate ProductModel instance, and the instance raises its own
        /// PropertyChanged events. Changes inside it do not notify through this object; only
        /// replacing the reference does.
        /// </summary>
        private ProductModel _fakeProduct;
        [System.Text.Json.Serialization.JsonIgnore]
        public ProductModel FakeProduct
        {
            get => _fakeProduct;
            set
            {
                // ProductModel does not override Equals, so this check compares references.
                // Assigning a different instance with identical values still raises the event.
                if (Equals(_fakeProduct, value))
                    return;
                _fakeProduct = value;
                OnPropertyChanged(nameof(FakeProduct));
            }
        }

        /// <summary>
        /// Every setter passes nameof explicitly, so CallerMemberName fills name only when a member
        /// calls this method with no argument. The method is protected, so subclasses can raise
        /// notifications for their own properties.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // The null-conditional call does nothing when no handler is subscribed. Each
            // subscribed handler runs before the calling setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
