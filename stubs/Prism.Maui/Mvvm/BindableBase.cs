// Stand-in for Prism.Maui: Prism.Mvvm.BindableBase, the INotifyPropertyChanged base of view models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm;

/// <summary>
/// Prism's BindableBase also has RaisePropertyChanged and SetProperty with an onChanged callback.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        return true;
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
}
