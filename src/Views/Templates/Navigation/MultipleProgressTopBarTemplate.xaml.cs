/*
 * Templated view that exposes three integer values, a command and a reset flag as bindable
 * properties for its XAML template. Each property setter skips the write when the value is
 * unchanged. Otherwise it stores the value through SetValue and raises a change notification named
 * for the property. Dispose drops the command reference.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Templates.Navigation;

public partial class MultipleProgressTopBarTemplate : TemplatedView, IDisposable
{
    public static readonly BindableProperty TotalProperty =
        BindableProperty.Create(nameof(Total), typeof(int), typeof(TopBarTemplate), 0);

    public int Total
    {
        get => (int)GetValue(TotalProperty);
        set
        {
            // Bindings write through SetValue directly, so this guard and the notification below
            // run only when code assigns the property itself.
            if (Total == value) return;
            SetValue(TotalProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CurrentProperty =
        BindableProperty.Create(nameof(Current), typeof(int), typeof(TopBarTemplate), 0);

    public int Current
    {
        get => (int)GetValue(CurrentProperty);
        set
        {
            if (Current == value) return;
            SetValue(CurrentProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TimeToWaitProperty =
        BindableProperty.Create(nameof(TimeToWait), typeof(int), typeof(TopBarTemplate), 0);

    public int TimeToWait
    {
        get => (int)GetValue(TimeToWaitProperty);
        set
        {
            if (TimeToWait == value) return;
            SetValue(TimeToWaitProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty CloseBackCommandProperty =
        BindableProperty.Create(nameof(CloseBackCommand), typeof(ICommand), typeof(TopBarTemplate));

    public ICommand CloseBackCommand
    {
        get => (ICommand)GetValue(CloseBackCommandProperty);
        set
        {
            // The static Equals is true for the same reference or for two nulls, and otherwise
            // defers to the command's own Equals.
            if (Equals(CloseBackCommand, value)) return;
            SetValue(CloseBackCommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// The default mode is TwoWay, so a change made on this view flows back to a bound source
    /// unless the binding sets another mode.
    /// </summary>
    public static readonly BindableProperty IsResetProperty =
        BindableProperty.Create(nameof(IsReset), typeof(bool), typeof(TopBarTemplate), false, defaultBindingMode: BindingMode.TwoWay);
    
    public bool IsReset
    {
        get => (bool)GetValue(IsResetProperty);
        set
        {
            if (IsReset == value) return;
            SetValue(IsResetProperty, value);
            OnPropertyChanged();
        }
    }
    
    public MultipleProgressTopBarTemplate()
    {
        // Loads this view's XAML markup.
        InitializeComponent();
    }
    
    public void Dispose()
    {
        // Clearing the command releases this view's reference to it.
        CloseBackCommand = null;
    }
}
