/*
 * A reusable settings row whose kind, text, badge, icon, image and flags come from bindable
 * properties. InitializeComponent builds its visuals from the companion markup. Every CLR property
 * setter skips unchanged values, then stores the new value and raises a change notification. A
 * toggle event hands the switch's new state to ToggledCommand, and Dispose drops both command
 * references.
 */
using System;
using System.Windows.Input;

namespace velvivan.Views.Home.Templates;

public partial class ProfileSettingsItemTemplate : IDisposable
{
    /// <summary>
    /// The numbers are explicit, so a stored or bound value of 3 always maps to ToggleSwitch and 0
    /// to Default.
    /// </summary>
    public enum ItemTypes
    {
        Default = 0,
        Navigation = 1,
        Link = 2,
        ToggleSwitch = 3,
        Badge = 4
    }

    /// <summary>
    /// Each descriptor registers under nameof of its CLR property, so binding by that property name
    /// reaches the same stored value.
    /// </summary>
    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(ItemTypes), typeof(ProfileSettingsItemTemplate),
            defaultValue: ItemTypes.Default, BindingMode.OneWay);

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(ProfileSettingsItemTemplate),
            defaultValue: string.Empty, BindingMode.OneWay);

    public static readonly BindableProperty BadgeTextProperty =
        BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(ProfileSettingsItemTemplate),
            defaultValue: string.Empty, BindingMode.OneWay);

    public static readonly BindableProperty IconTextProperty =
        BindableProperty.Create(nameof(IconText), typeof(string), typeof(ProfileSettingsItemTemplate),
            defaultValue: string.Empty, BindingMode.OneWay);

    /// <summary>
    /// Image is the only text property that defaults to null rather than an empty string, so
    /// consumers must allow for a missing image.
    /// </summary>
    public static readonly BindableProperty ImageProperty =
        BindableProperty.Create(nameof(Image), typeof(string), typeof(ProfileSettingsItemTemplate),
            defaultValue: null, BindingMode.OneWay);

    public static readonly BindableProperty IsFinishItemProperty =
        BindableProperty.Create(nameof(IsFinishItem), typeof(bool), typeof(ProfileSettingsItemTemplate),
            defaultValue: false, BindingMode.OneWay);

    /// <summary>
    /// This is the only TwoWay property, so a value set on the control is written back to whatever
    /// source it is bound to.
    /// </summary>
    public static readonly BindableProperty IsNotificationActiveProperty =
        BindableProperty.Create(nameof(IsNotificationActive), typeof(bool), typeof(ProfileSettingsItemTemplate),
            defaultValue: false, BindingMode.TwoWay);

    /// <summary>
    /// Unlike the other two flags, this one defaults to true, so a row counts as command-enabled
    /// unless a binding turns it off.
    /// </summary>
    public static readonly BindableProperty CommandAvailableProperty =
        BindableProperty.Create(nameof(CommandAvailable), typeof(bool), typeof(ProfileSettingsItemTemplate),
            defaultValue: true, BindingMode.OneWay);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ProfileSettingsItemTemplate),
            defaultValue: null, BindingMode.OneWay);

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ProfileSettingsItemTemplate),
            defaultValue: null, BindingMode.OneWay);

    public static readonly BindableProperty ToggledCommandProperty =
        BindableProperty.Create(nameof(ToggledCommand), typeof(ICommand), typeof(ProfileSettingsItemTemplate),
            defaultValue: null, BindingMode.OneWay);

    /// <summary>
    /// Comparing with the current value first means that setting the same value again stores
    /// nothing and raises no notification.
    /// </summary>
    public ItemTypes Type
    {
        get => (ItemTypes)GetValue(TypeProperty);
        set
        {
            if (Type == value) return;

            SetValue(TypeProperty, value);
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            // An ordinal comparison treats "a" and "A" as different, so a change in case alone is
            // still applied, and two nulls count as equal.
            if (string.Equals(Title, value, StringComparison.Ordinal)) return;

            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }

    public string BadgeText
    {
        get => (string)GetValue(BadgeTextProperty);
        set
        {
            if (string.Equals(BadgeText, value, StringComparison.Ordinal)) return;

            SetValue(BadgeTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string IconText
    {
        get => (string)GetValue(IconTextProperty);
        set
        {
            if (string.Equals(IconText, value, StringComparison.Ordinal)) return;

            SetValue(IconTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set
        {
            if (string.Equals(Image, value, StringComparison.Ordinal)) return;

            SetValue(ImageProperty, value);
            OnPropertyChanged();
        }
    }
    
    public bool IsFinishItem
	{
		get => (bool)GetValue(IsFinishItemProperty);
		set
		{
			if (IsFinishItem == value) return;

			SetValue(IsFinishItemProperty, value);
			OnPropertyChanged();
		}
	}
	
	public bool IsNotificationActive
	{
		get => (bool)GetValue(IsNotificationActiveProperty);
		set {
			if (IsNotificationActive == value) return;

			SetValue(IsNotificationActiveProperty, value);
			OnPropertyChanged();
		}
	}

    public bool CommandAvailable
    {
        get => (bool)GetValue(CommandAvailableProperty);
        set
        {
            if (CommandAvailable == value) return;

            SetValue(CommandAvailableProperty, value);
            OnPropertyChanged();
        }
    }
    
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // Static object.Equals tolerates null on either side and compares by reference unless
            // the command type overrides Equals.
            if (Equals(Command, value)) return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set
        {
            if (Equals(CommandParameter, value)) return;

            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand ToggledCommand
    {
        get => (ICommand)GetValue(ToggledCommandProperty);
        set
        {
            if (Equals(ToggledCommand, value)) return;

            SetValue(ToggledCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public ProfileSettingsItemTemplate()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passes the new switch state, true when switched on, as the command parameter rather than
    /// CommandParameter. With no ToggledCommand set, the null-conditional makes the event a no-op.
    /// </summary>
    private void OnToggled(object sender, ToggledEventArgs e)
    {
        ToggledCommand?.Execute(e.Value);
    }

    /// <summary>
    /// Both commands are cleared through their setters, so after this OnToggled executes nothing,
    /// and a notification fires for each command that was not already null.
    /// </summary>
    public void Dispose()
    {
        Command = null;
        ToggledCommand = null;
    }
}
