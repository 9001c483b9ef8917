// Stand-in for CommunityToolkit.Maui.Behaviors.BaseBehavior: a behaviour that takes the binding context of the element it is attached to.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
{
    protected override void OnAttachedTo(TView bindable)
    {
        base.OnAttachedTo(bindable);
        SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
    }

    protected override void OnDetachingFrom(TView bindable)
    {
        RemoveBinding(BindingContextProperty);
        base.OnDetachingFrom(bindable);
    }
}
