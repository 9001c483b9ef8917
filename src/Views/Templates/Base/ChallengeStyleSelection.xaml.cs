/*
 * Bindable inputs of a tappable option row: the text it shows, and the command and parameter that
 * the tap hands over. The wrappers hold no logic and only store or read their BindableProperty.
 * Nothing is set by default, so text, command and parameter all read as null until a page sets or
 * binds them.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Base;

/// <summary>
/// One option of a challenge, as a row the user taps to choose it: the tap runs
/// QuestionSelectedCommand with QuestionSelectedCommandParameter.
/// </summary>
public partial class ChallengeStyleSelection : TemplatedView
{
    public static readonly BindableProperty OptionTextProperty = BindableProperty.Create(
        nameof(OptionText), typeof(string), typeof(ChallengeStyleSelection));

    public static readonly BindableProperty QuestionSelectedCommandProperty = BindableProperty.Create(
        nameof(QuestionSelectedCommand), typeof(ICommand), typeof(ChallengeStyleSelection));

    /// <summary>
    /// Typed as object so that any model, such as the option itself, can be passed; the getter
    /// returns it without a cast.
    /// </summary>
    public static readonly BindableProperty QuestionSelectedCommandParameterProperty = BindableProperty.Create(
        nameof(QuestionSelectedCommandParameter), typeof(object), typeof(ChallengeStyleSelection));

    public string OptionText
    {
        get => (string)GetValue(OptionTextProperty);
        set => SetValue(OptionTextProperty, value);
    }

    public ICommand QuestionSelectedCommand
    {
        get => (ICommand)GetValue(QuestionSelectedCommandProperty);
        set => SetValue(QuestionSelectedCommandProperty, value);
    }

    public object QuestionSelectedCommandParameter
    {
        get => GetValue(QuestionSelectedCommandParameterProperty);
        set => SetValue(QuestionSelectedCommandParameterProperty, value);
    }

    public ChallengeStyleSelection()
    {
        // Loads the XAML part of this partial class.
        InitializeComponent();
    }
}
