namespace velvivan.Views.Purchases;

public partial class SuccessGoPremiumPage : ContentPage
{
	#region Constructor
	public SuccessGoPremiumPage()
	{
		// Loads the XAML layout; without this call the page shows nothing.
		InitializeComponent();
	}
	#endregion
}
