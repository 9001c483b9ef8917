/*
 * A templated view for one answer option, exposing bindable text, selection state, highlight
 * color, and a command with its parameter. Each property wrapper reads through GetValue. Its
 * setter returns early when the new value equals the current one; otherwise it stores the value
 * and raises a change notification. Dispose clears the command reference.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Selectors;

public partial class SimpleAnswerTemplate : TemplatedView, IDisposable
{
    public static readonly BindableProperty OptionTextProperty = BindableProperty
        .Create(
            nameof(OptionText),
            typeof(string),
            typeof(SimpleAnswerTemplate));

    /// <summary>
    /// The default color applies until a binding or setter supplies another value.
    /// </summary>
    public static readonly BindableProperty AnswerSelectedColorProperty = BindableProperty
        .Create(
            nameof(AnswerSelectedColor),
            typeof(Color),
            typeof(SimpleAnswerTemplate), Color.FromArgb("#F6F3F0"));

    public static readonly BindableProperty IsSelectedProperty = BindableProperty
        .Create(
            nameof(IsSelected),
            typeof(bool),
            typeof(SimpleAnswerTemplate), false);

    public static readonly BindableProperty CommandProperty = BindableProperty
    .Create(
        nameof(Command),
        typeof(ICommand),
        typeof(SimpleAnswerTemplate));

    public static readonly BindableProperty CommandParameterProperty = BindableProperty
        .Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(SimpleAnswerTemplate));

    public string OptionText
    {
        get => (string)GetValue(OptionTextProperty);
        set
        {
            // Ordinal comparison treats text differing only in case, such as "a" and "A", as a
            // change, so that value is written.
            if (string.Equals(OptionText, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(OptionTextProperty, value);
            // The parameterless call takes the caller's member name, so listeners receive
            // "OptionText".
            OnPropertyChanged();
        }
    }

    public Color AnswerSelectedColor
    {
        get => (Color)GetValue(AnswerSelectedColorProperty);
        set
        {
            // The static Equals accepts null on either side, so a null current or new value does
            // not throw.
            if (Equals(AnswerSelectedColor, value))
            {
                return;
            }

            SetValue(AnswerSelectedColorProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set
        {
            if (IsSelected == value)
            {
                return;
            }

            SetValue(IsSelectedProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
            {
                return;
            }

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public object CommandParameter
    {
        // No cast is needed because the property is declared as object.
        get => GetValue(CommandParameterProperty);
        set
        {
            if (Equals(CommandParameter, value))
            {
                return;
            }

            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public SimpleAnswerTemplate()
	{
		// This loads the markup-defined content of the template.
		InitializeComponent();
	}

    public void Dispose()
    {
        // Only the command is released, and other bound values stay as they were. The assignment
        // goes through the setter, so nothing is raised if the command is already null.
        Command = null;
    }
}
