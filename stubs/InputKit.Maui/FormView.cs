// Stand-in for InputKit.Maui's FormView (InputKit.Shared.Controls): a stack of fields with a submit command and a submit-button mark.
using System.Windows.Input;

namespace InputKit.Shared.Controls;

public class FormView : StackLayout
{
    public static readonly BindableProperty SubmitCommandProperty = BindableProperty.Create(nameof(SubmitCommand), typeof(ICommand), typeof(FormView));

    public static readonly BindableProperty IsSubmitButtonProperty = BindableProperty.CreateAttached("IsSubmitButton", typeof(bool), typeof(FormView), false);

    public ICommand SubmitCommand { get => (ICommand)GetValue(SubmitCommandProperty); set => SetValue(SubmitCommandProperty, value); }

    public static bool GetIsSubmitButton(BindableObject view) => (bool)view.GetValue(IsSubmitButtonProperty);

    public static void SetIsSubmitButton(BindableObject view, bool value) => view.SetValue(IsSubmitButtonProperty, value);
}
