// Stand-in for CommunityToolkit.Maui.Views.PopupExtensions: shows a popup on a page; open popups are listed for the host.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    static readonly ObservableCollection<Popup> openPopups = new();

    /// <summary>The popups now shown, the topmost last. The host reads this and closes one with Close/CloseAsync.</summary>
    public static ReadOnlyObservableCollection<Popup> OpenPopups { get; } = new(openPopups);

    public static void ShowPopup(this Page page, Popup popup) => Show(page, popup);

    public static Task<object> ShowPopupAsync(this Page page, Popup popup)
    {
        Show(page, popup);
        return popup.Result;
    }

    static void Show(Page page, Popup popup)
    {
        // A popup that closed itself while being built is not shown.
        if (popup.Result.IsCompleted)
            return;
        popup.Parent = page;
        openPopups.Add(popup);
    }

    internal static void Remove(Popup popup) => openPopups.Remove(popup);
}
