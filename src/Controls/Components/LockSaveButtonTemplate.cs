using velvivan.Utils;

namespace velvivan.Controls.Components;

/// <summary>
/// Corner button of a post: a lock while the post can't be saved (the default, for users without
/// premium), an empty bookmark when it can be saved and a filled one once it is. The tap runs Command
/// with CommandParameter in every state, so the command decides what a locked tap does.
/// </summary>
public class LockSaveButtonTemplate : ImageButton
{
    public enum ButtonType
    {
        Lock,
        ToSave,
        Saved
    }

    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(ButtonType), typeof(LockSaveButtonTemplate), ButtonType.Lock,
            propertyChanged: (bindable, _, _) => ((LockSaveButtonTemplate)bindable).ApplyType());

    public LockSaveButtonTemplate()
    {
        WidthRequest = 32;
        HeightRequest = 32;
        CornerRadius = 16;
        Padding = 8;
        BackgroundColor = ResourcesUtils.GetColorByKey("BaseLight");
        ApplyType();
    }

    public ButtonType Type
    {
        get => (ButtonType)GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    private void ApplyType()
    {
        Source = Type switch
        {
            ButtonType.ToSave => "bookmark.svg",
            ButtonType.Saved => "bookmark_fill.svg",
            _ => "lock.svg"
        };
    }
}
