/*
 * A templated view that holds one post, two boolean user flags, a main command, a save command and
 * a command parameter in bindable properties, so its XAML template can bind to them and the view
 * can be bound from outside. Every property setter skips values equal to the current one, then
 * stores the new value and raises a property change. Dispose sets both commands to null.
 */
using System.Windows.Input;
using velvivan.Models.Posts;

namespace velvivan.Views.Learning.Templates;

public partial class DiscoveryGroupTemplate : TemplatedView, IDisposable
{
    /// <summary>
    /// Registered without a default value, so Post reads null until it is assigned.
    /// </summary>
    public static readonly BindableProperty PostProperty =
        BindableProperty.Create(nameof(Post), typeof(PostModel), typeof(DiscoveryGroupTemplate));

    public PostModel Post
    {
        get => (PostModel)GetValue(PostProperty);
        set
        {
            // The static Equals handles a null on either side, so clearing Post or assigning it
            // for the first time does not throw.
            if (Equals(Post, value)) return;
            SetValue(PostProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults to false, so the view treats the user as not premium until a value is bound.
    /// </summary>
    public static readonly BindableProperty IsUserPremiumProperty =
        BindableProperty.Create(nameof(IsUserPremium), typeof(bool), typeof(DiscoveryGroupTemplate), false);

    public bool IsUserPremium
    {
        get => (bool)GetValue(IsUserPremiumProperty);
        set
        {
            if (IsUserPremium == value) return;
            SetValue(IsUserPremiumProperty, value);
            OnPropertyChanged();
        }
    }


    public static readonly BindableProperty IsUserDatingProperty =
        BindableProperty.Create(nameof(IsUserDating), typeof(bool), typeof(DiscoveryGroupTemplate), false);

    public bool IsUserDating
    {
        get => (bool)GetValue(IsUserDatingProperty);
        set
        {
            if (IsUserDating == value) return;
            SetValue(IsUserDatingProperty, value);
            OnPropertyChanged();
        }
    }

    
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(DiscoveryGroupTemplate));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty SaveCommandProperty =
        BindableProperty.Create(nameof(SaveCommand), typeof(ICommand),
            typeof(DiscoveryGroupTemplate));

    public ICommand SaveCommand
    {
        get => (ICommand)GetValue(SaveCommandProperty);
        set
        {
            if (Equals(SaveCommand, value)) return;
            SetValue(SaveCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object),
            typeof(DiscoveryGroupTemplate));

    public object CommandParameter
    {
        get => (object)GetValue(CommandParameterProperty);
        set
        {
            // Equals uses the parameter's own equality, so a different object that compares equal
            // is ignored and the stored reference stays as it is.
            if (Equals(CommandParameter, value)) return;
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }

    public DiscoveryGroupTemplate()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        // Both commands go through their setters, so clearing a command that is already null
        // changes nothing and raises no change.
        Command = null;
        SaveCommand = null;
    }
}
