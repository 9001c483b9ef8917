// Stand-in for InputKit.Maui's validations (InputKit.Shared.Validations): the rules a TextField checks its text against.
using System.Text.RegularExpressions;

namespace InputKit.Shared.Validations;

public interface IValidation
{
    string Message { get; }

    bool Validate(object value);
}

public class RequiredValidation : BindableObject, IValidation
{
    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(RequiredValidation));

    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

    public bool Validate(object value) => value is string text ? !string.IsNullOrEmpty(text) : value != null;
}

public class RegexValidation : BindableObject, IValidation
{
    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(RegexValidation));

    public static readonly BindableProperty PatternProperty = BindableProperty.Create(nameof(Pattern), typeof(string), typeof(RegexValidation));

    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

    public string Pattern { get => (string)GetValue(PatternProperty); set => SetValue(PatternProperty, value); }

    public bool Validate(object value) => Regex.IsMatch(value?.ToString() ?? string.Empty, Pattern);
}
