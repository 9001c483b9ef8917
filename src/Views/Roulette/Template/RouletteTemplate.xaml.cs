/*
 * Declares a templated view whose bindable Spin flag only stores a one-way bound value and raises
 * change notification; the template itself comes from the compiled XAML.
 */
namespace velvivan.Views.Roulette.Template;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RouletteTemplate: TemplatedView
{
    public bool Spin
    {
        get { return (bool)GetValue(SpinProperty); }
        set
        {
            // Returning early on an unchanged value avoids a redundant change notification.
            if (Spin == value)
                return;
            SetValue(SpinProperty, value);
            OnPropertyChanged(RouletteTemplate.SpinProperty.PropertyName);
        }
    }
    public static readonly BindableProperty SpinProperty =
		        BindableProperty.Create(nameof(Spin), typeof(bool), typeof(RouletteTemplate), false, defaultBindingMode: BindingMode.OneWay);
    public RouletteTemplate()
	{
		InitializeComponent();
	}
}
