namespace velvivan.Controls.SwipeCardsView
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows.Input;
    using velvivan.Controls.SwipeCardsView.Core;

    /// <summary>
    /// Card stack that shows CurrentItem as a view built from ItemTemplate. The card follows the finger
    /// in the SupportedDraggingDirections; let go past Threshold in one of the SupportedSwipeDirections,
    /// or Swipe called, it is swiped: SwipedCommand runs with the swiped item while CurrentItem is still
    /// that item, then CurrentItem moves to the next item of ItemsSource (null after the last one).
    /// </summary>
    public class SwipeCards : ContentView
    {
        /// <summary>
        /// How far, in either axis, the card must be dragged to count as swiped.
        /// </summary>
        public const double Threshold = 100;

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SwipeCards),
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SwipeCards),
                propertyChanged: (bindable, _, _) => ((SwipeCards)bindable).ShowCurrent());

        public static readonly BindableProperty CurrentItemProperty =
            BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(SwipeCards), null, BindingMode.TwoWay,
                propertyChanged: (bindable, _, _) => ((SwipeCards)bindable).ShowCurrent());

        public static readonly BindableProperty SupportedSwipeDirectionsProperty =
            BindableProperty.Create(nameof(SupportedSwipeDirections), typeof(SwipeCardDirection), typeof(SwipeCards),
                SwipeCardDirection.Left | SwipeCardDirection.Right | SwipeCardDirection.Up | SwipeCardDirection.Down);

        public static readonly BindableProperty SupportedDraggingDirectionsProperty =
            BindableProperty.Create(nameof(SupportedDraggingDirections), typeof(SwipeCardDirection), typeof(SwipeCards),
                SwipeCardDirection.Left | SwipeCardDirection.Right | SwipeCardDirection.Up | SwipeCardDirection.Down);

        public static readonly BindableProperty SwipedCommandProperty =
            BindableProperty.Create(nameof(SwipedCommand), typeof(ICommand), typeof(SwipeCards));

        public static readonly BindableProperty IndicatorViewProperty =
            BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(SwipeCards),
                propertyChanged: (bindable, _, _) => ((SwipeCards)bindable).UpdateIndicator());

        private readonly Grid _grid;
        private View _cardView;
        private double _panX;
        private double _panY;

        public SwipeCards()
        {
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;

            _grid = new Grid();
            _grid.GestureRecognizers.Add(pan);
            Content = _grid;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public SwipeCardDirection SupportedSwipeDirections
        {
            get => (SwipeCardDirection)GetValue(SupportedSwipeDirectionsProperty);
            set => SetValue(SupportedSwipeDirectionsProperty, value);
        }

        public SwipeCardDirection SupportedDraggingDirections
        {
            get => (SwipeCardDirection)GetValue(SupportedDraggingDirectionsProperty);
            set => SetValue(SupportedDraggingDirectionsProperty, value);
        }

        /// <summary>
        /// Runs with the swiped item as parameter, before CurrentItem moves on.
        /// </summary>
        public ICommand SwipedCommand
        {
            get => (ICommand)GetValue(SwipedCommandProperty);
            set => SetValue(SwipedCommandProperty, value);
        }

        /// <summary>
        /// Follows ItemsSource and the position of CurrentItem. XAML may name it ("IndicatorViewCard"),
        /// as it does for a CarouselView.
        /// </summary>
        [TypeConverter(typeof(ReferenceTypeConverter))]
        public IndicatorView IndicatorView
        {
            get => (IndicatorView)GetValue(IndicatorViewProperty);
            set => SetValue(IndicatorViewProperty, value);
        }

        /// <summary>
        /// Swipes the current card as a finger would. Returns false, and changes nothing, when there is
        /// no current card or the direction is None or not among SupportedSwipeDirections.
        /// </summary>
        public bool Swipe(SwipeCardDirection direction)
        {
            var item = CurrentItem;
            if (item == null || direction == SwipeCardDirection.None || !SupportedSwipeDirections.IsSupported(direction))
                return false;

            if (SwipedCommand?.CanExecute(item) == true)
                SwipedCommand.Execute(item);

            var items = Items();
            var index = items.IndexOf(item);
            CurrentItem = index >= 0 && index + 1 < items.Count ? items[index + 1] : null;
            return true;
        }

        /// <summary>
        /// The direction a drag by (x, y) points to: its larger axis decides; (0, 0) is None.
        /// </summary>
        private static SwipeCardDirection GetDirection(double x, double y)
        {
            if (x == 0 && y == 0)
                return SwipeCardDirection.None;

            if (Math.Abs(x) >= Math.Abs(y))
                return x > 0 ? SwipeCardDirection.Right : SwipeCardDirection.Left;

            return y > 0 ? SwipeCardDirection.Down : SwipeCardDirection.Up;
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (_cardView == null)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // A drag in an unsupported direction leaves the card where it was.
                    if (!SupportedDraggingDirections.IsSupported(GetDirection(e.TotalX, e.TotalY)))
                        return;

                    _panX = e.TotalX;
                    _panY = e.TotalY;
                    _cardView.TranslationX = _panX;
                    _cardView.TranslationY = _panY;
                    _cardView.Rotation = _panX / 20;
                    break;

                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    // Completed reports no offset on every platform, so the last running one is used.
                    var swiped = e.StatusType == GestureStatus.Completed
                                 && Math.Max(Math.Abs(_panX), Math.Abs(_panY)) > Threshold
                                 && Swipe(GetDirection(_panX, _panY));
                    _panX = 0;
                    _panY = 0;

                    // A swipe replaced the card; otherwise the card goes back to its place.
                    if (!swiped)
                    {
                        _cardView.TranslationX = 0;
                        _cardView.TranslationY = 0;
                        _cardView.Rotation = 0;
                    }
                    break;
            }
        }

        private List<object> Items() => ItemsSource?.Cast<object>().ToList() ?? [];

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cards = (SwipeCards)bindable;

            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= cards.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += cards.OnCollectionChanged;

            cards.SyncCurrentItem();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => SyncCurrentItem();

        /// <summary>
        /// Keeps CurrentItem within ItemsSource: an item that is no longer there (or none) gives way to
        /// the first item, or to null when the source is empty.
        /// </summary>
        private void SyncCurrentItem()
        {
            var items = Items();
            if (CurrentItem == null || !items.Contains(CurrentItem))
                CurrentItem = items.FirstOrDefault();

            UpdateIndicator();
        }

        private void ShowCurrent()
        {
            _grid.Clear();
            _cardView = null;

            var item = CurrentItem;
            if (item != null && ItemTemplate != null)
            {
                var template = ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, this)
                    : ItemTemplate;

                _cardView = (View)template.CreateContent();
                _cardView.BindingContext = item;
                _grid.Add(_cardView);
            }

            UpdateIndicator();
        }

        private void UpdateIndicator()
        {
            if (IndicatorView == null)
                return;

            IndicatorView.ItemsSource = ItemsSource;
            IndicatorView.Position = Math.Max(0, Items().IndexOf(CurrentItem));
        }
    }
}
