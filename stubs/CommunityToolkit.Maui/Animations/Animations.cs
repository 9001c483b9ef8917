// Stand-in for CommunityToolkit.Maui.Animations: the fade AnimationBehavior names; it keeps its length (no platform animates here).
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Animations;

public abstract class BaseAnimation : BindableObject
{
    public static readonly BindableProperty LengthProperty =
        BindableProperty.Create(nameof(Length), typeof(uint), typeof(BaseAnimation), 250u);

    public uint Length
    {
        get => (uint)GetValue(LengthProperty);
        set => SetValue(LengthProperty, value);
    }
}

public class FadeAnimation : BaseAnimation
{
}
