/*
 * Defines a templated MAUI view that holds one answer option's display state and action as
 * bindable properties: layout mode, text, image, avatar, layout option type, selection flag,
 * highlight color, and a command with its parameter. Each CLR property wraps a static
 * BindableProperty. Each setter first compares the new value with the stored one and returns early
 * on a match, so no change notification is raised. Otherwise it stores the value with SetValue and
 * calls OnPropertyChanged. The constructor loads the compiled XAML part of the class, and Dispose
 * drops the command reference.
 */
namespace velvivan.Views.Templates.Selectors
{
    using System;
    using System.Windows.Input;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Controls.Xaml;
    using UraniumUI.Material.Controls;
    using Microsoft.Maui.Graphics;
    using velvivan.Constants.Enums;
    using velvivan.Views.Templates.Avatars;
    using velvivan.Views.Templates.Base;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnswerTemplate : TemplatedView, IDisposable
    {
        /// <summary>
        /// The two layout modes the view can take; TypeProperty makes Corner the default.
        /// </summary>
        public enum TypeMode
        {
            Corner,
            Plain
        };

        public TypeMode Type
        {
            get => (TypeMode)GetValue(TypeProperty);
            set
            {
                // Enum values compare by value, so assigning the current mode again does nothing.
                if (Type == value)
                    return;

                SetValue(TypeProperty, value);
                OnPropertyChanged();
            }
        }

        public string OptionText
        {
            get => (string)GetValue(OptionTextProperty);
            set
            {
                // An ordinal comparison makes "Yes" and "yes" count as different values, so a
                // change only in case still goes through. Two nulls count as equal, so setting
                // null twice is skipped.
                if (string.Equals(OptionText, value, StringComparison.Ordinal))
                    return;

                SetValue(OptionTextProperty, value);
                OnPropertyChanged();
            }
        }

        public string OptionImage
        {
            get => (string)GetValue(OptionImageProperty);
            set
            {
                if (string.Equals(OptionImage, value, StringComparison.Ordinal))
                    return;

                SetValue(OptionImageProperty, value);
                OnPropertyChanged();
            }
        }

        public Color AnswerSelectedColor
        {
            get => (Color)GetValue(AnswerSelectedColorProperty);
            set
            {
                // The static object.Equals accepts null on either side, so clearing an unset color
                // does not throw.
                if (Equals(AnswerSelectedColor, value))
                    return;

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
                    return;

                SetValue(IsSelectedProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                // The static object.Equals works even when no command is stored yet. A different
                // command instance replaces the stored one even if it wraps the same action.
                if (Equals(Command, value))
                    return;

                SetValue(CommandProperty, value);
                OnPropertyChanged();
            }
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set
            {
                // Equals uses the parameter's own equality. A boxed 3 equals another boxed 3, so
                // the second assignment is skipped.
                if (Equals(CommandParameter, value))
                    return;

                SetValue(CommandParameterProperty, value);
                OnPropertyChanged();
            }
        }

        public string Avatar
        {
            get => (string)GetValue(AvatarProperty);
            set
            {
                if (string.Equals(Avatar, value, StringComparison.Ordinal))
                    return;

                SetValue(AvatarProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The type is nullable, but the default is Text, so the property reads null only after
        /// null is assigned explicitly.
        /// </summary>
        public LayoutOptionTypeEnum? LayoutOptionType
        {
            get => (LayoutOptionTypeEnum?)GetValue(LayoutOptionTypeProperty);
            set
            {
                if (Equals(LayoutOptionType, value))
                    return;

                SetValue(LayoutOptionTypeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// InitializeComponent builds the view's XAML content. The bindable property defaults apply
        /// before any assignment.
        /// </summary>
        public AnswerTemplate ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every property here uses TwoWay as its default binding mode, so changes made inside the
        /// view flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            "Type",
            typeof(TypeMode),
            typeof(AnswerTemplate),
            TypeMode.Corner,
            BindingMode.TwoWay);

        public static readonly BindableProperty OptionTextProperty = BindableProperty.Create(
            "OptionText",
            typeof(string),
            typeof(AnswerTemplate),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty OptionImageProperty = BindableProperty.Create(
            "OptionImage",
            typeof(string),
            typeof(AnswerTemplate),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// This color is used until a caller or binding supplies another one.
        /// </summary>
        public static readonly BindableProperty AnswerSelectedColorProperty = BindableProperty.Create(
            "AnswerSelectedColor",
            typeof(Color),
            typeof(AnswerTemplate),
            Color.FromArgb("#F6F3F0"),
            BindingMode.TwoWay);

        /// <summary>
        /// A new view starts unselected.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            "IsSelected",
            typeof(bool),
            typeof(AnswerTemplate),
            false,
            BindingMode.TwoWay);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICommand),
            typeof(AnswerTemplate),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            "CommandParameter",
            typeof(object),
            typeof(AnswerTemplate),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty AvatarProperty = BindableProperty.Create(
            "Avatar",
            typeof(string),
            typeof(AnswerTemplate),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// The default binding mode is passed as a named argument here. It matches the positional
        /// TwoWay used by the other properties.
        /// </summary>
        public static readonly BindableProperty LayoutOptionTypeProperty = BindableProperty.Create(
            "LayoutOptionType",
            typeof(LayoutOptionTypeEnum?),
            typeof(AnswerTemplate),
            LayoutOptionTypeEnum.Text,
            defaultBindingMode: BindingMode.TwoWay
        );

        /// <summary>
        /// The assignment goes through the Command setter. If no command is set, the equality guard
        /// makes this a no-op. Otherwise the view releases its reference to the command and raises
        /// a change notification.
        /// </summary>
        public void Dispose()
        {
            Command = null;
        }
    }
}
