// Stand-in for Prism.Maui: Prism.Commands.DelegateCommand and DelegateCommand<T>, ICommands that run an action.
using System.Windows.Input;

namespace Prism.Commands;

public class DelegateCommand : ICommand
{
    private readonly Action _execute;

    public DelegateCommand(Action execute) => _execute = execute;

    // CanExecute is always true, so the command never raises it.
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public void Execute() => _execute();

    public bool CanExecute() => true;

    void ICommand.Execute(object parameter) => Execute();

    bool ICommand.CanExecute(object parameter) => CanExecute();
}

public class DelegateCommand<T> : ICommand
{
    private readonly Action<T> _execute;

    public DelegateCommand(Action<T> execute) => _execute = execute;

    // CanExecute is always true, so the command never raises it.
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public void Execute(T parameter) => _execute(parameter);

    public bool CanExecute(T parameter) => true;

    void ICommand.Execute(object parameter) => Execute((T)parameter);

    bool ICommand.CanExecute(object parameter) => true;
}
