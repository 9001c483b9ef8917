/*
 * Holds the avatar and state values for a user and partner pair as six bindable properties that a
 * control template can bind to. Each avatar is a string that defaults to null, and each answered
 * or disabled flag defaults to false. Every CLR setter returns early when the new value equals the
 * current one, using ordinal comparison for strings. Otherwise it stores the value through
 * SetValue and raises a change notification by name.
 */
namespace velvivan.Views.Templates.Avatars;

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class UserAndPartnerTemplate : Microsoft.Maui.Controls.TemplatedView
{
	/// <summary>
	/// Registered under the name "UserAvatar", and the string passed to OnPropertyChanged in the
	/// setter matches it.
	/// </summary>
	public static readonly Microsoft.Maui.Controls.BindableProperty UserAvatarProperty = Microsoft.Maui.Controls.BindableProperty.Create("UserAvatar", typeof(string), typeof(UserAndPartnerTemplate), null);

	public string UserAvatar
	{
		get
		{
			return (string)GetValue(UserAvatarProperty);
		}
		set
		{
			// Ordinal comparison counts values that differ only in letter case as a change, while
			// two nulls count as equal and raise no notification.
			if (string.Equals(UserAvatar, value, System.StringComparison.Ordinal)) return;
			SetValue(UserAvatarProperty, value);
			OnPropertyChanged("UserAvatar");
		}
	}

	/// <summary>
	/// Bindings write through SetValue directly, so they bypass the early-return check in the
	/// setter below.
	/// </summary>
	public static readonly Microsoft.Maui.Controls.BindableProperty IsAnsweredUserProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsAnsweredUser", typeof(bool), typeof(UserAndPartnerTemplate), false);

	public bool IsAnsweredUser
	{
		get
		{
			return (bool)GetValue(IsAnsweredUserProperty);
		}
		set
		{
			if (IsAnsweredUser == value) return;
			SetValue(IsAnsweredUserProperty, value);
			OnPropertyChanged("IsAnsweredUser");
		}
	}

	public static readonly Microsoft.Maui.Controls.BindableProperty IsDisabledUserProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsDisabledUser", typeof(bool), typeof(UserAndPartnerTemplate), false);

	public bool IsDisabledUser
	{
		get
		{
			return (bool)GetValue(IsDisabledUserProperty);
		}
		set
		{
			if (IsDisabledUser == value) return;
			SetValue(IsDisabledUserProperty, value);
			OnPropertyChanged("IsDisabledUser");
		}
	}

	/// <summary>
	/// Partner-side counterpart of UserAvatar, with the same null default and the same ordinal
	/// equality check.
	/// </summary>
	public static readonly Microsoft.Maui.Controls.BindableProperty CoupleAvatarProperty = Microsoft.Maui.Controls.BindableProperty.Create("CoupleAvatar", typeof(string), typeof(UserAndPartnerTemplate), null);

	public string CoupleAvatar
	{
		get
		{
			return (string)GetValue(CoupleAvatarProperty);
		}
		set
		{
			if (string.Equals(CoupleAvatar, value, System.StringComparison.Ordinal)) return;
			SetValue(CoupleAvatarProperty, value);
			OnPropertyChanged("CoupleAvatar");
		}
	}

	public static readonly Microsoft.Maui.Controls.BindableProperty IsAnsweredCoupleProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsAnsweredCouple", typeof(bool), typeof(UserAndPartnerTemplate), false);

	public bool IsAnsweredCouple
	{
		get
		{
			return (bool)GetValue(IsAnsweredCoupleProperty);
		}
		set
		{
			if (IsAnsweredCouple == value) return;
			SetValue(IsAnsweredCoupleProperty, value);
			OnPropertyChanged("IsAnsweredCouple");
		}
	}

	public static readonly Microsoft.Maui.Controls.BindableProperty IsDisabledCoupleProperty = Microsoft.Maui.Controls.BindableProperty.Create("IsDisabledCouple", typeof(bool), typeof(UserAndPartnerTemplate), false);

	public bool IsDisabledCouple
	{
		get
		{
			return (bool)GetValue(IsDisabledCoupleProperty);
		}
		set
		{
			if (IsDisabledCouple == value) return;
			SetValue(IsDisabledCoupleProperty, value);
			OnPropertyChanged("IsDisabledCouple");
		}
	}

	public UserAndPartnerTemplate()
	{
		// Loads this view's XAML markup, which the class attribute compiles at build time.
		InitializeComponent();
	}
}
