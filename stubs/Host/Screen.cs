// Stand-in for the phone's screen: the current page (or the popup or alert on top of it) as numbered text lines,
// and the taps and typing that reach its controls. No platform handler runs here, so items of CollectionView,
// CarouselView and ListView are built from their ItemTemplate with the item as BindingContext.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using Controls.UserDialogs.Maui;

namespace Host;

public sealed class Screen
{
    readonly List<Element> _targets = new();
    readonly StringBuilder _text = new();
    /// <summary>
    /// Item views are built once per list and item and kept while the list lives, so every item is
    /// laid out at once and none is recycled, unlike the platform's virtualizing lists; each view
    /// gets its item as BindingContext but is never given the list as parent.
    /// </summary>
    readonly ConditionalWeakTable<object, Dictionary<object, View>> _itemViews = new();
    readonly Dictionary<Element, (SelectableItemsView List, object Item)> _rows = new();
    Element _shown;

    public IReadOnlyList<Element> Targets => _targets;

    public static Page TopPage(Page page)
    {
        while (true)
        {
            var modal = page?.Navigation?.ModalStack?.LastOrDefault();
            if (modal != null && modal != page) { page = modal; continue; }
            switch (page)
            {
                case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; continue;
                case FlyoutPage flyout: page = flyout.Detail; continue;
                default: return page;
            }
        }
    }

    public string Render(Window window)
    {
        _targets.Clear();
        _rows.Clear();
        _text.Clear();
        _shown = null;
        var root = window?.Page;
        var page = TopPage(root);
        if (UserDialogs.Instance.IsLoading) Line(0, $"(loading {UserDialogs.Instance.LoadingTitle})");
        if (UserDialogs.Instance.CurrentAlert is { } alert)
        {
            Line(0, $"== alert (over {page?.GetType().Name}) ==");
            Line(1, alert.Title);
            Line(1, alert.Message);
            _targets.Add(null);
            Line(1, $"[1] button: {alert.OkText ?? "OK"}");
            return _text.ToString();
        }
        if (PopupExtensions.OpenPopups.LastOrDefault() is { } popup)
        {
            Line(0, $"== {popup.GetType().Name} (over {page?.GetType().Name}) ==");
            Walk(_shown = popup.Content, 1, false);
            return _text.ToString();
        }
        if (page == null) return "(no page)\n";
        Line(0, $"== {page.GetType().Name} ==");
        if (page is TabbedPage tabs)
        {
            foreach (var child in tabs.Children)
                Line(1, $"{Target(child)} tab{(child == tabs.CurrentPage ? " (current)" : "")}: {child.Title}");
            page = tabs.CurrentPage;
            Line(0, $"-- {page?.GetType().Name} --");
        }
        if (page != null) Walk(_shown = page, 1, false);
        return _text.ToString();
    }

    void Line(int depth, string text)
    {
        if (!string.IsNullOrWhiteSpace(text)) _text.Append(' ', depth * 2).Append(text.Trim()).Append('\n');
    }

    string Target(Element e)
    {
        _targets.Add(e);
        return $"[{_targets.Count}]";
    }

    static ICommand CommandOf(Element e) => e.GetType().GetProperty("Command", typeof(ICommand))?.GetValue(e) as ICommand;

    /// <summary>deep false leaves out the look inside a command holder (HoldsTarget looks at every level itself).</summary>
    static bool IsTappable(Element e, bool deep = true) => e switch
    {
        Button or ImageButton or CheckBox or Switch or RadioButton => true,
        RefreshView => false, // its Command is the pull to refresh, not a tap
        View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() => true,
        // A view that only holds a command (a template) is tapped through the control inside it, where there is one.
        _ => (CommandOf(e) != null || e.GetType().GetEvent("Clicked") != null) && !(deep && HoldsTarget(e)),
    };

    static bool HoldsTarget(Element e) => Children(e).Any(c => c is not VisualElement { IsVisible: false } && (IsTappable(c, deep: false) || HoldsTarget(c)));

    static bool IsDisabled(Element e) => e is VisualElement { IsEnabled: false } || e.GetType().GetProperty("IsDisabled")?.GetValue(e) is true;

    void Walk(Element e, int depth, bool insideTarget)
    {
        if (e is VisualElement { IsVisible: false }) return;
        switch (e)
        {
            case Label l:
                var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                Line(depth, !insideTarget && IsTappable(l) ? $"{Target(e)} tap: {text}" : text);
                return;
            case Entry or Editor or SearchBar:
                var input = (InputView)e;
                Line(depth, $"{Target(e)} input{(input.IsReadOnly ? " (read only)" : "")}: \"{input.Text}\" ({input.Placeholder})");
                return;
            case Picker p:
                var names = Enumerable.Range(0, p.Items.Count).Select(i => $"{i}={p.Items[i]}");
                Line(depth, $"{Target(e)} picker {p.Title}: \"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}\" of {string.Join(", ", names)}");
                return;
            case DatePicker d:
                Line(depth, $"{Target(e)} date: {d.Date:yyyy-MM-dd}");
                return;
            case Button b:
                Line(depth, $"{(insideTarget ? "" : Target(e))} button: {b.Text}{(b.IsEnabled ? "" : " (disabled)")}");
                return;
            case CheckBox c:
                Line(depth, $"{Target(e)} check: {(c.IsChecked ? "[x]" : "[ ]")}");
                return;
            case Switch s:
                Line(depth, $"{Target(e)} switch: {(s.IsToggled ? "on" : "off")}");
                return;
            case RadioButton r:
                Line(depth, $"{Target(e)} radio {(r.IsChecked ? "(o)" : "( )")} {r.Content}");
                return;
            case GroupableItemsView { IsGrouped: true } grouped:
                foreach (var group in grouped.ItemsSource?.Cast<IEnumerable>() ?? [])
                {
                    WalkItems(grouped, new[] { group }, grouped.GroupHeaderTemplate, depth, true, null);
                    WalkItems(grouped, group, grouped.ItemTemplate, depth + 1, insideTarget, null);
                }
                return;
            case ItemsView items:
                WalkItems(items, items.ItemsSource, items.ItemTemplate, depth, insideTarget, (items as CarouselView)?.Position);
                return;
            case ListView list:
                WalkItems(list, list.ItemsSource, list.ItemTemplate, depth, insideTarget, null);
                return;
        }
        if (!insideTarget && e is not Page && IsTappable(e))
        {
            Line(depth, $"{Target(e)} tap{(IsDisabled(e) ? " (disabled)" : "")}:");
            insideTarget = true;
            depth++;
        }
        // A picture from the network shows by its address.
        if (e is Image { Source: UriImageSource { Uri: { } picture } }) Line(depth, $"image: {picture}");
        foreach (var child in Children(e)) Walk(child, depth, insideTarget);
    }

    static IEnumerable<Element> Children(Element e) => ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();

    void WalkItems(Element owner, IEnumerable source, DataTemplate template, int depth, bool insideTarget, int? position)
    {
        if (source == null || template == null) return;
        var views = _itemViews.GetOrCreateValue(owner);
        var list = source.Cast<object>().ToList();
        for (var i = 0; i < list.Count; i++)
        {
            // Only the carousel's item at Position is drawn, as a phone shows one card; other
            // lists pass null and draw every item.
            if (position != null && i != position) continue;
            var item = list[i];
            if (!views.TryGetValue(item, out var view))
            {
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, owner as BindableObject) : template;
                var content = chosen?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view == null) continue;
                view.BindingContext = item;
                views[item] = view;
            }
            if (position != null) Line(depth, $"(item {i + 1} of {list.Count})");
            // A row of a list that picks by selection is tapped as a whole, as a finger selects it.
            if (!insideTarget && owner is SelectableItemsView { SelectionMode: not SelectionMode.None } picker)
            {
                var selected = picker.SelectionMode == SelectionMode.Single ? Equals(picker.SelectedItem, item) : picker.SelectedItems.Contains(item);
                Line(depth, $"{Target(view)} row{(selected ? " (selected)" : "")}:");
                _rows[view] = (picker, item);
                Walk(view, depth + 1, true);
                continue;
            }
            Walk(view, depth, insideTarget);
        }
    }

    /// <summary>A tap on target n, as the platform would deliver it.</summary>
    public void Tap(int n)
    {
        var e = _targets[n - 1];
        if (e != null && IsDisabled(e)) return;
        switch (e)
        {
            case null: UserDialogs.Instance.CurrentAlert?.Dismiss(); return;
            case Page page when page.Parent is TabbedPage tabs:
                // No platform handler fires the tabs' lifecycle here, so the switch sends it as the platform would.
                var old = tabs.CurrentPage;
                tabs.CurrentPage = page;
                if (old != page) { old?.SendDisappearing(); page.SendAppearing(); }
                return;
            case Button b: ((IButtonController)b).SendClicked(); return;
            case ImageButton ib: ((IButtonController)ib).SendClicked(); return;
            case CheckBox c: c.IsChecked = !c.IsChecked; return;
            case Switch s: s.IsToggled = !s.IsToggled; return;
            case RadioButton r: r.IsChecked = true; return;
        }
        if (_rows.TryGetValue(e, out var row))
        {
            // In single mode the item is selected even when it already is; other modes toggle it,
            // as repeated taps would.
            if (row.List.SelectionMode == SelectionMode.Single) row.List.SelectedItem = row.Item;
            else if (!row.List.SelectedItems.Remove(row.Item)) row.List.SelectedItems.Add(row.Item);
            return;
        }
        if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
        {
            // SendTapped runs the recognizer's Command itself, then raises Tapped.
            foreach (var tap in taps)
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    ?.Invoke(tap, new object[] { view, null });
            }
            return;
        }
        var clicked = e.GetType().GetMethod("SendClicked", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
        if (clicked != null) { clicked.Invoke(e, null); return; }
        var command = CommandOf(e);
        var parameter = e.GetType().GetProperty("CommandParameter")?.GetValue(e);
        if (command?.CanExecute(parameter) == true) command.Execute(parameter);
    }

    /// <summary>A finger drawn sideways across the first view of the shown page or popup that follows one (a card stack), as the platform delivers the pan.</summary>
    public void Swipe(double x)
    {
        var view = ((IVisualTreeElement)_shown)?.GetVisualTreeDescendants().OfType<View>()
            .FirstOrDefault(v => v.IsVisible && v.GestureRecognizers.OfType<PanGestureRecognizer>().Any())
            ?? throw new InvalidOperationException("nothing on the screen follows a swipe");
        foreach (IPanGestureController pan in view.GestureRecognizers.OfType<PanGestureRecognizer>())
        {
            // One pan of x with y 0 and gesture id 1 is sent whole, where a real drag delivers
            // many running updates between start and completion.
            pan.SendPanStarted(view, 1);
            pan.SendPan(view, x, 0, 1);
            pan.SendPanCompleted(view, 1);
        }
    }

    /// <summary>Typing into target n: text into an input, an index or an item into a picker, a date into a date picker.</summary>
    public void Type(int n, string text)
    {
        switch (_targets[n - 1])
        {
            case InputView input:
                // The whole text arrives in one change and Completed fires at once, where a
                // keyboard changes Text key by key and an Entry fires Completed only on the return
                // key.
                input.Text = text;
                (input as Entry)?.SendCompleted();
                return;
            case Picker p:
                // A number is taken as an index, anything else as an item's text; text not among
                // the items gives -1, which clears the selection.
                p.SelectedIndex = int.TryParse(text, out var i) ? i : p.Items.IndexOf(text);
                return;
            case DatePicker d:
                d.Date = DateTime.Parse(text);
                return;
            default:
                throw new InvalidOperationException($"[{n}] takes no text");
        }
    }
}
