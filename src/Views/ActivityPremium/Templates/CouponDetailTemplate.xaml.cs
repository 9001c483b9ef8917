/*
 * Three string bindable properties hold the view's content. Each wrapper property only reads or
 * writes its BindableProperty, so a value set in XAML and one set through a binding end up in the
 * same store. No default is given, so an unset image or text reads as null.
 */
namespace velvivan.Views.ActivityPremium.Templates;

/// <summary>
/// The coupon the user picked: its background image, the coupon image over it and the chosen
/// option's text below.
/// </summary>
public partial class CouponDetailTemplate : TemplatedView
{
    /// <summary>
    /// The name passed here must match the wrapper property, because XAML setters and bindings find
    /// the bindable property by that name.
    /// </summary>
    public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create(
        nameof(BackgroundImage), typeof(string), typeof(CouponDetailTemplate));

    public static readonly BindableProperty CouponImageProperty = BindableProperty.Create(
        nameof(CouponImage), typeof(string), typeof(CouponDetailTemplate));

    public static readonly BindableProperty TextCouponSelectedProperty = BindableProperty.Create(
        nameof(TextCouponSelected), typeof(string), typeof(CouponDetailTemplate));

    public string BackgroundImage
    {
        get => (string)GetValue(BackgroundImageProperty);
        set => SetValue(BackgroundImageProperty, value);
    }

    public string CouponImage
    {
        get => (string)GetValue(CouponImageProperty);
        set => SetValue(CouponImageProperty, value);
    }

    public string TextCouponSelected
    {
        get => (string)GetValue(TextCouponSelectedProperty);
        set => SetValue(TextCouponSelectedProperty, value);
    }

    public CouponDetailTemplate()
    {
        // Loads the XAML part of this partial class.
        InitializeComponent();
    }
}
