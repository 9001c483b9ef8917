// Stand-in for UraniumUI.Material's PickerField: a Picker with the field colours, AllowClear and a command run when the selection changes.
using System.Windows.Input;

namespace UraniumUI.Material.Controls;

/// <summary>
/// This is the picker itself. The library's PickerField wraps a picker in an input field with a
/// title and a clear button, but here AllowClear only holds a value.
/// </summary>
public class PickerField : Picker
{
    public static readonly BindableProperty AllowClearProperty = BindableProperty.Create(nameof(AllowClear), typeof(bool), typeof(PickerField), true);

    public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(PickerField));

    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PickerField));

    public static readonly BindableProperty SelectedValueChangedCommandProperty = BindableProperty.Create(nameof(SelectedValueChangedCommand), typeof(ICommand), typeof(PickerField));

    public PickerField()
    {
        SelectedIndexChanged += (_, _) =>
        {
            var command = SelectedValueChangedCommand;
            if (command != null && command.CanExecute(SelectedItem))
                command.Execute(SelectedItem);
        };
    }

    public bool AllowClear { get => (bool)GetValue(AllowClearProperty); set => SetValue(AllowClearProperty, value); }

    public Color AccentColor { get => (Color)GetValue(AccentColorProperty); set => SetValue(AccentColorProperty, value); }

    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

    public ICommand SelectedValueChangedCommand { get => (ICommand)GetValue(SelectedValueChangedCommandProperty); set => SetValue(SelectedValueChangedCommandProperty, value); }
}
