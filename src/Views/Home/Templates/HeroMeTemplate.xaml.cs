/*
 * Exposes a user model and an avatar-change command as two-way bindable properties for the
 * compiled XAML layout, and clears the command on disposal.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using velvivan.Models.User;
using velvivan.Views.Templates.Badges;

namespace velvivan.Views.Home.Templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HeroMeTemplate : TemplatedView, IDisposable
{
	public static readonly BindableProperty UserProperty =
		BindableProperty.Create(
			nameof(User),
			typeof(UserModel),
			typeof(HeroMeTemplate),
			defaultBindingMode: BindingMode.TwoWay);

	public UserModel User
	{
		get => (UserModel)GetValue(UserProperty);
		set
		{
			// Assigning an equal value returns early, so no redundant store or change notification
			// happens; bindings that call SetValue directly skip this check.
			if (Equals(User, value))
				return;
			SetValue(UserProperty, value);
			OnPropertyChanged();
		}
	}

	public static readonly BindableProperty ChangeAvatarCommandProperty =
		BindableProperty.Create(
			nameof(ChangeAvatarCommand),
			typeof(System.Windows.Input.ICommand),
			typeof(HeroMeTemplate),
			defaultBindingMode: BindingMode.TwoWay);

	public System.Windows.Input.ICommand ChangeAvatarCommand
	{
		get => (System.Windows.Input.ICommand)GetValue(ChangeAvatarCommandProperty);
		set
		{
			if (Equals(ChangeAvatarCommand, value))
				return;
			SetValue(ChangeAvatarCommandProperty, value);
			OnPropertyChanged();
		}
	}

	public HeroMeTemplate()
	{
		InitializeComponent();
	}

	public void Dispose()
	{
		// Dropping the command releases the view's reference to it; because this goes through the
		// setter, a notification fires only if a command was set.
		ChangeAvatarCommand = null;
	}
}
