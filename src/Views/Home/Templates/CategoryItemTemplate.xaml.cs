using System.Windows.Input;
using velvivan.Models.Categories;

namespace velvivan.Views.Home.Templates;

public partial class CategoryItemTemplate : TemplatedView, IDisposable
{
    /// <summary>
    /// Registers the category shown by the template as a bindable property with no default, so it
    /// reads as null until assigned or bound.
    /// </summary>
    public static readonly BindableProperty CategoryProperty =
        BindableProperty.Create(
            nameof(Category),
            typeof(CategoryModel),
            typeof(CategoryItemTemplate));

    public CategoryModel Category
    {
        get => (CategoryModel)GetValue(CategoryProperty);
        set
        {
            // An equal value returns early without notifying; bindings call SetValue directly and
            // skip this setter, so the check covers only assignments in code.
            if (Equals(Category, value))
            {
                return;
            }
            SetValue(CategoryProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Command and CommandParameter are registered the same way, so a parent can bind an action and
    /// its argument onto each item.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(CategoryItemTemplate));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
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

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(CategoryItemTemplate));

    public object? CommandParameter
    {
        // No cast is needed because the property is typed object.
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

    public CategoryItemTemplate()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Drops the command reference by clearing the property; if it is already null, the setter
    /// returns without notifying.
    /// </summary>
    public void Dispose()
    {
        Command = null;
    }
}
