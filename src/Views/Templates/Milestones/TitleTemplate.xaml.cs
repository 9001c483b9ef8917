/*
 * A MAUI templated view that holds five bindable properties (a disabled flag, title text, badge
 * text, a command and its parameter) for its compiled XAML template to bind to. Each property
 * setter returns early when the new value equals the current one. Otherwise it stores the value
 * with SetValue and raises a change notification. Bindings that call SetValue directly skip these
 * setter checks.
 */
using System;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Templates.Milestones;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TitleTemplate : TemplatedView
{
    #region IsDisabled
    public bool IsDisabled
    {
        get => (bool)GetValue(IsDisabledProperty);
        set
        {
            // Returning early on an equal value skips both SetValue and the extra
            // OnPropertyChanged call.
            if (this.IsDisabled == value)
            {
                return;
            }
            SetValue(IsDisabledProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Registered with a default of false, so the flag reads false until it is set.
    /// </summary>
    public static readonly BindableProperty IsDisabledProperty =
        BindableProperty.Create(nameof(IsDisabled), typeof(bool), typeof(TitleTemplate), false);
    #endregion

    #region TitleText
    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            // The comparison is ordinal and case-sensitive: changing "Title" to "title" counts as
            // a change, while null compared with null counts as equal.
            if (string.Equals(this.TitleText, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// No default value is given, so TitleText reads null until it is assigned.
    /// </summary>
    public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(TitleTemplate));
    #endregion

    #region LevelBadgeText
    public string LevelBadgeText
    {
        get => (string)GetValue(LevelBadgeTextProperty);
        set
        {
            if (string.Equals(this.LevelBadgeText, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(LevelBadgeTextProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty LevelBadgeTextProperty =
        BindableProperty.Create(nameof(LevelBadgeText), typeof(string), typeof(TitleTemplate));
    #endregion

    #region Command
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // The static object.Equals returns true when both values are null, and otherwise uses
            // the command's own Equals.
            if (Equals(this.Command, value))
            {
                return;
            }
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TitleTemplate));
    #endregion

    #region CommandParameter
    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set
        {
            // Boxed values compare by value here, so assigning the integer 3 again over a stored 3
            // changes nothing.
            if (Equals(this.CommandParameter, value))
            {
                return;
            }
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TitleTemplate));
    #endregion

    public TitleTemplate()
    {
        // Loads the compiled XAML for this view.
        this.InitializeComponent();
    }
}
