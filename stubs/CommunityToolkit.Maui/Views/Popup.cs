// Stand-in for CommunityToolkit.Maui.Views.Popup: a content view shown over a page until it is closed with an optional result.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
        BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

    readonly TaskCompletionSource<object> result = new();

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public bool CanBeDismissedByTappingOutsideOfPopup
    {
        get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
        set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
    }

    /// <summary>Completes with the result passed to Close/CloseAsync.</summary>
    internal Task<object> Result => result.Task;

    public void Close() => CloseAsync();

    public Task CloseAsync(object result = null)
    {
        if (this.result.Task.IsCompleted)
            return Task.CompletedTask;
        // Off the screen first, so whatever awaits the result sees the popup gone.
        PopupExtensions.Remove(this);
        Parent = null;
        this.result.SetResult(result);
        return Task.CompletedTask;
    }
}
