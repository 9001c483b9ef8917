/*
 * Defines a templated rating control with a three-state like value (true, false or null for unset)
 * and a command, both two-way bindable so a view model can read and set them.
 */
using velvivan.Views.Templates.Buttons;

namespace velvivan.Views.Learning.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RateContentTemplate: TemplatedView
{

    #region IsLike
    /// <summary>
    /// Two-way mode sends a choice made inside the template back to the bound source.
    /// </summary>
    public static readonly BindableProperty IsLikeProperty = BindableProperty.Create(
    propertyName   : nameof(IsLike),
    returnType     : typeof(bool?),
    declaringType  : typeof(RateContentTemplate),
    defaultBindingMode: BindingMode.TwoWay);

    public new bool? IsLike
    {
        get => (bool?)GetValue(IsLikeProperty);
        set
        {
            // Equal values, including null to null, return early so no extra notification fires;
            // bindings call SetValue directly and skip this check.
            if (Nullable.Equals(IsLike, value))
                return;
            SetValue(IsLikeProperty, value);
            OnPropertyChanged(nameof(IsLike));                    // notify subscribers
        }
    }
    #endregion

    #region Command
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
    propertyName   : nameof(Command),
    returnType     : typeof(System.Windows.Input.ICommand),
    declaringType  : typeof(RateContentTemplate),
    defaultBindingMode: BindingMode.TwoWay);

    public new System.Windows.Input.ICommand Command
    {
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));                    // notify subscribers
        }
    }
    #endregion



	public RateContentTemplate()
	{
        // Loads the XAML, which is compiled at build time as set by the XamlCompilation attribute.
        InitializeComponent();
	}
}
