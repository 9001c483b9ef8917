/*
 * A templated MAUI view with two bindable properties, a text and a color, for its XAML template to
 * bind to. The constructor loads that XAML. Each setter skips the write and notification when the
 * new value equals the stored one.
 */
namespace velvivan.Views.Journeys.Templates;

public partial class BenefitItemTemplate : Microsoft.Maui.Controls.TemplatedView
{
    /// <summary>
    /// No default value is given, so BenefitText reads as null until it is set or bound.
    /// </summary>
    public static readonly Microsoft.Maui.Controls.BindableProperty BenefitTextProperty = Microsoft.Maui.Controls.BindableProperty.Create(nameof(BenefitText), typeof(string), typeof(BenefitItemTemplate));

    public string BenefitText
    {
        get
        {
            return (string)base.GetValue(BenefitItemTemplate.BenefitTextProperty);
        }
        set
        {
            // object.Equals treats null and null as equal, so setting null twice writes only once.
            if (object.Equals(this.BenefitText, value))
            {
                return;
            }
            base.SetValue(BenefitItemTemplate.BenefitTextProperty, value);
            OnPropertyChanged("BenefitText");
        }
    }

    /// <summary>
    /// Until a value is set or bound, CategoryColor reads as white (#FFFFFF).
    /// </summary>
    public static readonly Microsoft.Maui.Controls.BindableProperty CategoryColorProperty = Microsoft.Maui.Controls.BindableProperty.Create(nameof(CategoryColor), typeof(Microsoft.Maui.Graphics.Color), typeof(BenefitItemTemplate), Microsoft.Maui.Graphics.Color.FromArgb("#FFFFFF"));

    public Microsoft.Maui.Graphics.Color CategoryColor
    {
        get
        {
            return (Microsoft.Maui.Graphics.Color)base.GetValue(BenefitItemTemplate.CategoryColorProperty);
        }
        set
        {
            if (object.Equals(this.CategoryColor, value))
            {
                return;
            }
            base.SetValue(BenefitItemTemplate.CategoryColorProperty, value);
            OnPropertyChanged("CategoryColor");
        }
    }

    public BenefitItemTemplate()
	{
        this.InitializeComponent();
	}

} // End of class BenefitItemTemplate
