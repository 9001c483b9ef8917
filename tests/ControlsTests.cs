/*
 * Drives a SwipeCards control directly, with no running app, and checks it through its public
 * members and the Grid it builds as its Content. Stack wires a command that records each swipe's
 * parameter together with the control's CurrentItem at the moment the command runs. ShownItem
 * reads the binding context of the single view in that Grid. The tests cover swipes made in code,
 * pan gestures measured against SwipeCards.Threshold, and how CurrentItem follows edits to the
 * ObservableCollection.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using velvivan.Controls.SwipeCardsView;
using velvivan.Controls.SwipeCardsView.Core;
using Xunit;

namespace velvivan.Tests;

/// <summary>
/// The card stack of the cards page: which swipes count, what the swiped command sees, and which
/// card is shown next.
/// </summary>
public class ControlsTests
{
    private static (SwipeCards Cards, List<(object Parameter, object Current)> Swiped) Stack(ObservableCollection<string> items)
    {
        var swiped = new List<(object, object)>();
        // Declared null first so the command's lambda can capture cards and read its CurrentItem
        // when it runs, not when the lambda is built.
        SwipeCards cards = null;
        cards = new SwipeCards
        {
            ItemTemplate = new DataTemplate(() => new Label()),
            SupportedSwipeDirections = SwipeCardDirection.Left | SwipeCardDirection.Right,
            SupportedDraggingDirections = SwipeCardDirection.Left | SwipeCardDirection.Right,
            SwipedCommand = new Command(parameter => swiped.Add((parameter, cards.CurrentItem))),
            ItemsSource = items
        };
        return (cards, swiped);
    }

    /// <summary>
    /// Gives null when the Grid holds no view, which is how the tests recognise an empty stack;
    /// SingleOrDefault throws if more than one view is laid out.
    /// </summary>
    private static object ShownItem(SwipeCards cards) =>
        ((Grid)cards.Content).Children.Cast<View>().SingleOrDefault()?.BindingContext;

    [Fact]
    public void Swipe_runs_the_command_on_the_current_card_then_shows_the_next_one()
    {
        var (cards, swiped) = Stack(["a", "b"]);
        Assert.Equal("a", ShownItem(cards));

        // Up and None are outside SupportedSwipeDirections, so both return false and run no
        // command.
        Assert.False(cards.Swipe(SwipeCardDirection.Up));
        Assert.False(cards.Swipe(SwipeCardDirection.None));
        Assert.True(cards.Swipe(SwipeCardDirection.Left));

        // Both parts of the recorded pair are "a", so the command sees the swiped card while it is
        // still current, before "b" takes its place.
        Assert.Equal(("a", "a"), Assert.Single(swiped));
        Assert.Equal("b", cards.CurrentItem);
        Assert.Equal("b", ShownItem(cards));

        Assert.True(cards.Swipe(SwipeCardDirection.Right));
        Assert.Null(cards.CurrentItem);
        Assert.Null(ShownItem(cards));
        // With the stack empty, even a supported direction returns false, and the count stays at
        // two.
        Assert.False(cards.Swipe(SwipeCardDirection.Right));
        Assert.Equal(2, swiped.Count);
    }

    [Fact]
    public void A_drag_swipes_only_past_the_threshold_in_a_supported_direction()
    {
        var (cards, swiped) = Stack(["a", "b", "c"]);
        var grid = (Grid)cards.Content;
        var pan = (IPanGestureController)grid.GestureRecognizers.Single();

        void Drag(double x, double y)
        {
            pan.SendPanStarted(grid, 1);
            pan.SendPan(grid, x, y, 1);
            pan.SendPanCompleted(grid, 1);
        }

        // Half the threshold falls short, and a vertical drag is unsupported, so neither swipes
        // and the top card's TranslationX returns to 0.
        Drag(SwipeCards.Threshold / 2, 0);
        Drag(0, -2 * SwipeCards.Threshold);
        Assert.Empty(swiped);
        Assert.Equal(0, ((View)grid.Children[0]).TranslationX);

        // Twice the threshold to the right, with a small vertical drift, still counts as a swipe.
        Drag(2 * SwipeCards.Threshold, 10);
        Assert.Equal("a", Assert.Single(swiped).Parameter);
        Assert.Equal("b", ShownItem(cards));
    }

    [Fact]
    public void The_current_card_follows_the_items_source()
    {
        ObservableCollection<string> items = [];
        var (cards, _) = Stack(items);
        Assert.Null(cards.CurrentItem);

        items.Add("a");
        items.Add("b");
        Assert.Equal("a", cards.CurrentItem);

        cards.CurrentItem = "b";
        // Removing the current "b" makes the remaining "a" current again.
        items.Remove("b");
        Assert.Equal("a", cards.CurrentItem);

        items.Clear();
        Assert.Null(cards.CurrentItem);
        Assert.Null(ShownItem(cards));
    }
}
