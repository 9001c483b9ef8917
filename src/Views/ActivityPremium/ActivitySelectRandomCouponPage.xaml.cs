namespace velvivan.Views.ActivityPremium;

public partial class ActivitySelectRandomCouponPage : ContentPage
{
    public ActivitySelectRandomCouponPage()
    {
        // Builds the XAML; the options reach their command through the RandomCoupon name.
        InitializeComponent();
    }
}
