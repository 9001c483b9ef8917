namespace velvivan.Controls.Components;

/// <summary>
/// Round icon button: an ImageButton whose corner radius is half its size, so it draws as a circle
/// filled with BackgroundColorButton. Source and Command are the ImageButton's own.
/// </summary>
public class CircularImageButton : ImageButton
{
    /// <summary>
    /// Medium is the 32 dp button of the top bars, Large the 56 dp one of the audio player.
    /// </summary>
    public enum SizeType
    {
        Medium,
        Large
    }

    public static readonly BindableProperty BackgroundColorButtonProperty =
        BindableProperty.Create(nameof(BackgroundColorButton), typeof(Color), typeof(CircularImageButton), Colors.Transparent,
            propertyChanged: (bindable, _, newValue) => ((CircularImageButton)bindable).BackgroundColor = (Color)newValue);

    public static readonly BindableProperty ButtonSizeProperty =
        BindableProperty.Create(nameof(ButtonSize), typeof(SizeType), typeof(CircularImageButton), SizeType.Medium,
            propertyChanged: (bindable, _, _) => ((CircularImageButton)bindable).ApplySize());

    public CircularImageButton()
    {
        BackgroundColor = BackgroundColorButton;
        ApplySize();
    }

    public Color BackgroundColorButton
    {
        get => (Color)GetValue(BackgroundColorButtonProperty);
        set => SetValue(BackgroundColorButtonProperty, value);
    }

    public SizeType ButtonSize
    {
        get => (SizeType)GetValue(ButtonSizeProperty);
        set => SetValue(ButtonSizeProperty, value);
    }

    private void ApplySize()
    {
        var size = ButtonSize == SizeType.Large ? 56 : 32;
        WidthRequest = size;
        HeightRequest = size;
        CornerRadius = size / 2;
        Padding = ButtonSize == SizeType.Large ? 16 : 8;
    }
}
