/*
 * Defines a templated view for one purchase-benefit row, exposing text, icon and two flags as
 * bindable properties. Each CLR setter compares the new value with the current one and returns
 * early when they match; otherwise it stores the value via SetValue and raises a change
 * notification by property name.
 */
namespace velvivan.Views.Purchases.Templates;

public partial class BenefitItemTemplate : TemplatedView
{
    /// <summary>
    /// No default value is given, so BenefitText reads null until it is set.
    /// </summary>
    public static readonly BindableProperty BenefitTextProperty =
        BindableProperty.Create(nameof(BenefitText), typeof(string), typeof(BenefitItemTemplate));

    public string BenefitText
    {
        get => (string)GetValue(BenefitTextProperty);
        set
        {
            // The comparison is ordinal, so values that differ only in case count as a change.
            // Bindings write through SetValue directly and skip this check.
            if (string.Equals(BenefitText, value, StringComparison.Ordinal))
                return;

            SetValue(BenefitTextProperty, value);
            OnPropertyChanged(nameof(BenefitText));
        }
    }

    public static readonly BindableProperty BenefitIconProperty =
        BindableProperty.Create(nameof(BenefitIcon), typeof(string), typeof(BenefitItemTemplate));

    public string BenefitIcon
    {
        get => (string)GetValue(BenefitIconProperty);
        set
        {
            if (string.Equals(BenefitIcon, value, StringComparison.Ordinal))
                return;

            SetValue(BenefitIconProperty, value);
            OnPropertyChanged(nameof(BenefitIcon));
        }
    }

    /// <summary>
    /// Defaults to false, as IsComingSoon does.
    /// </summary>
    public static readonly BindableProperty LasItemProperty =
        BindableProperty.Create(nameof(LasItem), typeof(bool), typeof(BenefitItemTemplate), false);

    public bool LasItem
    {
        get => (bool)GetValue(LasItemProperty);
        set
        {
            if (LasItem == value)
                return;

            SetValue(LasItemProperty, value);
            OnPropertyChanged(nameof(LasItem));
        }
    }

    public static readonly BindableProperty IsComingSoonProperty =
        BindableProperty.Create(nameof(IsComingSoon), typeof(bool), typeof(BenefitItemTemplate), false);

    public bool IsComingSoon
    {
        get => (bool)GetValue(IsComingSoonProperty);
        set
        {
            if (IsComingSoon == value)
                return;

            SetValue(IsComingSoonProperty, value);
            OnPropertyChanged(nameof(IsComingSoon));
        }
    }

    public BenefitItemTemplate()
    {
        // Loads the companion XAML markup for this view.
        InitializeComponent();
    }
}
