// Stand-in for CommunityToolkit.Maui.Behaviors.AnimationBehavior: a tap on the element runs the command (the animation is not played here).
using System.Windows.Input;
using CommunityToolkit.Maui.Animations;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

public class AnimationBehavior : TouchBehavior
{
    public static readonly BindableProperty AnimationTypeProperty =
        BindableProperty.Create(nameof(AnimationType), typeof(BaseAnimation), typeof(AnimationBehavior));

    public BaseAnimation AnimationType
    {
        get => (BaseAnimation)GetValue(AnimationTypeProperty);
        set => SetValue(AnimationTypeProperty, value);
    }
}
