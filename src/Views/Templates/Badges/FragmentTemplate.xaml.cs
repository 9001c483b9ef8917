/*
 * A badge control whose code-behind defines four bindable properties (theme, type, text and circle
 * colour) and loads its markup in the constructor. Each property wraps its BindableProperty: the
 * getter reads the stored value, and the setter returns early on an equal value, otherwise stores
 * it with SetValue and raises a change notification.
 */
namespace velvivan.Views.Templates.Badges
{
    public partial class FragmentTemplate
    {
        /// <summary>
        /// Light is the registered default, so a badge with no Theme set reads as Light.
        /// </summary>
        public enum ThemeMode
        {
            Light,
            Dark
        }

        /// <summary>
        /// Default is the registered default for Type.
        /// </summary>
        public enum TypeMode
        {
            Default,
            Focus
        }

        // BEGIN Binding Properties
        public static readonly BindableProperty ThemeProperty =
            BindableProperty.Create(
                nameof(Theme),
                typeof(ThemeMode),
                typeof(FragmentTemplate),
                ThemeMode.Light,
                BindingMode.OneWay);

        public ThemeMode Theme
        {
            get => (ThemeMode)GetValue(ThemeProperty);
            set
            {
                // Enum values compare by value, so assigning the current mode does nothing and
                // raises no notification.
                if (Theme == value)
                {
                    return;
                }

                SetValue(ThemeProperty, value);
                // Reached only when the value changed, since the equality check above returns
                // first.
                OnPropertyChanged(nameof(Theme));
            }
        }

        public static readonly BindableProperty TypeProperty =
           BindableProperty.Create(
               nameof(Type),
               typeof(TypeMode),
               typeof(FragmentTemplate),
               TypeMode.Default,
               BindingMode.OneWay);

        public TypeMode Type
        {
            get => (TypeMode)GetValue(TypeProperty);
            set
            {
                if (Type == value)
                {
                    return;
                }

                SetValue(TypeProperty, value);
                OnPropertyChanged(nameof(Type));
            }
        }

        public static readonly BindableProperty TextProperty =
           BindableProperty.Create(
               nameof(Text),
               typeof(string),
               typeof(FragmentTemplate),
               default(string),
               BindingMode.OneWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                // The static Equals accepts null on either side, so assigning null to an unset
                // Text counts as equal and is skipped.
                if (Equals(Text, value))
                {
                    return;
                }

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// The colour is held as a string rather than a Color, and it defaults to null.
        /// </summary>
        public static readonly BindableProperty FragmentCircleColorProperty =
           BindableProperty.Create(
               nameof(FragmentCircleColor),
               typeof(string),
               typeof(FragmentTemplate),
               default(string),
               BindingMode.OneWay);

        public string FragmentCircleColor
        {
            get => (string)GetValue(FragmentCircleColorProperty);
            set
            {
                if (Equals(FragmentCircleColor, value))
                {
                    return;
                }

                SetValue(FragmentCircleColorProperty, value);
                OnPropertyChanged(nameof(FragmentCircleColor));
            }
        }
        // END Binding Properties

        public FragmentTemplate()
        {
            // Builds the control from its markup; named elements are available only after this
            // call.
            InitializeComponent();
        }
    }
}
