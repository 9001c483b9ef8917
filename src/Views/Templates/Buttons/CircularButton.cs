namespace velvivan.Views.Templates.Buttons {

    [Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class CircularButton:Microsoft.Maui.Controls.TemplatedView {
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IconText" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IconTextProperty = Microsoft.Maui.Controls.BindableProperty.Create("IconText", typeof(string), typeof(CircularButton), null, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.ButtonColor" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ButtonColorProperty = Microsoft.Maui.Controls.BindableProperty.Create("ButtonColor", typeof(Microsoft.Maui.Graphics.Color), typeof(CircularButton), Microsoft.Maui.Graphics.Colors.Transparent, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IsDisabled" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsDisabledProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsDisabled", typeof(bool), typeof(CircularButton), false, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.Command" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty CommandProperty = Microsoft.Maui.Controls.BindableProperty.Create("Command", typeof(System.Windows.Input.ICommand), typeof(CircularButton), null, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.CommandParameter" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty CommandParameterProperty = Microsoft.Maui.Controls.BindableProperty.Create("CommandParameter", typeof(object), typeof(CircularButton), null, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.Small" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty SmallProperty = Microsoft.Maui.Controls.BindableProperty.Create("Small", typeof(bool), typeof(CircularButton), false, Microsoft.Maui.Controls.BindingMode.OneWay);
        /// <summary>The backing <see cref="T:Microsoft.Maui.Controls.BindableProperty" /> for the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IsBorder" /> property.</summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsBorderProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsBorder", typeof(bool), typeof(CircularButton), false, Microsoft.Maui.Controls.BindingMode.OneWay);

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IconText" /> property.</summary>
        public string IconText {
            get {
                return (string)GetValue(IconTextProperty);
            }
            set {
                // Ordinal comparison is case-sensitive, so changing only the letter case of the
                // icon name counts as a change. Two nulls compare equal, so setting null over null
                // returns early without notifying.
                if (string.Equals(IconText, value, System.StringComparison.Ordinal)) {
                    return;
                }
                // Bindings and XAML attributes write through SetValue on the backing property and
                // bypass this setter, so the early return and the explicit notification apply only
                // to assignments made in code.
                SetValue(IconTextProperty, value);
                OnPropertyChanged("IconText");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.ButtonColor" /> property.</summary>
        public Microsoft.Maui.Graphics.Color ButtonColor {
            get {
                // The cast is to a reference type, so a stored null comes back as null instead of
                // throwing.
                return (Microsoft.Maui.Graphics.Color)GetValue(ButtonColorProperty);
            }
            set {
                // The static object.Equals treats two nulls as equal and a null on only one side
                // as unequal before it calls Equals, so assigning null over the Transparent
                // default is still stored.
                if (object.Equals(ButtonColor, value)) {
                    return;
                }
                SetValue(ButtonColorProperty, value);
                OnPropertyChanged("ButtonColor");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IsDisabled" /> property.</summary>
        public bool IsDisabled {
            get {
                return (bool)GetValue(IsDisabledProperty);
            }
            set {
                if (IsDisabled == value) {
                    return;
                }
                SetValue(IsDisabledProperty, value);
                OnPropertyChanged("IsDisabled");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.Command" /> property.</summary>
        public System.Windows.Input.ICommand Command {
            get {
                return (System.Windows.Input.ICommand)GetValue(CommandProperty);
            }
            set {
                // Unless the command type overrides Equals, this compares references, so a new
                // command instance is stored and announced even when it wraps the same action.
                if (object.Equals(Command, value)) {
                    return;
                }
                SetValue(CommandProperty, value);
                OnPropertyChanged("Command");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.CommandParameter" /> property.</summary>
        public object CommandParameter {
            get {
                return GetValue(CommandParameterProperty);
            }
            set {
                // A boxed value type compares by value here, so assigning the same number or enum
                // value again returns early and raises no notification.
                if (object.Equals(CommandParameter, value)) {
                    return;
                }
                SetValue(CommandParameterProperty, value);
                OnPropertyChanged("CommandParameter");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.Small" /> property.</summary>
        public bool Small {
            get {
                return (bool)GetValue(SmallProperty);
            }
            set {
                if (Small == value) {
                    return;
                }
                SetValue(SmallProperty, value);
                OnPropertyChanged("Small");
            }
        }

        /// <summary>Gets or sets the value of the <see cref="P:velvivan.Views.Templates.Buttons.CircularButton.IsBorder" /> property.</summary>
        public bool IsBorder {
            get {
                return (bool)GetValue(IsBorderProperty);
            }
            set {
                if (IsBorder == value) {
                    return;
                }
                SetValue(IsBorderProperty, value);
                OnPropertyChanged("IsBorder");
            }
        }

        public CircularButton() {
            // Loads the XAML that sets the ControlTemplate. Its TemplateBinding entries read
            // ButtonColor, Command, CommandParameter, IsBorder and IconText from this instance, so
            // the inner button and image exist only after this call has run.
            InitializeComponent();
        }
    }
}
