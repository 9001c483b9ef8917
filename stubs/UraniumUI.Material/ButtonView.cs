// Stand-in for UraniumUI.Material's ButtonView: a Border whose tap runs PressedCommand, then TappedCommand, with CommandParameter.
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Controls")]
[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Resources")]

namespace UraniumUI.Material.Controls;

public class ButtonView : Border
{
    public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ButtonView));

    public static readonly BindableProperty PressedCommandProperty = BindableProperty.Create(nameof(PressedCommand), typeof(ICommand), typeof(ButtonView));

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ButtonView));

    public ButtonView()
    {
        GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
    }

    public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }

    public ICommand PressedCommand { get => (ICommand)GetValue(PressedCommandProperty); set => SetValue(PressedCommandProperty, value); }

    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    /// <summary>
    /// One tap runs both commands here, PressedCommand first. The library's view runs
    /// PressedCommand when a touch goes down and TappedCommand on the tap itself, as separate
    /// events.
    /// </summary>
    void OnTapped()
    {
        if (!IsEnabled)
            return;
        Run(PressedCommand);
        Run(TappedCommand);
    }

    void Run(ICommand command)
    {
        if (command != null && command.CanExecute(CommandParameter))
            command.Execute(CommandParameter);
    }
}
