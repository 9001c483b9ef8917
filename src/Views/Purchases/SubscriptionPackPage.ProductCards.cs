/*
 * Builds the page's subscription product cards in code and keeps them in step with both the view
 * model and each product. A change of the view model's regular list, charity list or paywall type
 * picks one list, copies it into a fresh collection and hands it to GenerateLayout. GenerateLayout
 * moves the product PropertyChanged subscriptions onto that collection, clears
 * SubscriptionPacksLayout and adds one card per product. Each card is bound to its product through
 * typed bindings, and its command to the page's view model. A later change of a shown property on
 * any watched product rebuilds every card from the stored list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using velvivan.Constants.Enums;
using velvivan.Models.Product;
using velvivan.ViewModels.Purchases;
using velvivan.Views.Purchases.Templates;

namespace velvivan.Views.Purchases
{

    public partial class SubscriptionPackPage : ContentPage
    {

        /// <summary>
        /// The products are laid out in code: whenever the view model shows another list (the
        /// charity paywall shows its own), GenerateLayout builds the cards again.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is SubscriptionPackPageViewModel viewModel)
            {
                // The handler is attached on each context change that yields this view model type;
                // nothing here detaches it.
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three properties decide which products are shown, so any other view model
            // change leaves the cards as they are.
            if (e.PropertyName is not (nameof(SubscriptionPackPageViewModel.SubscriptionsList)
                or nameof(SubscriptionPackPageViewModel.SubscriptionsListCharity)
                or nameof(SubscriptionPackPageViewModel.PaywallType)))
            {
                return;
            }

            // The sender is cast directly, so this handler relies on being raised by a
            // SubscriptionPackPageViewModel, which is the only object it is attached to here.
            var viewModel = (SubscriptionPackPageViewModel)sender;
            // The charity list is chosen only when PaywallType is Charity; every other paywall
            // type shows the regular list.
            var shown = viewModel.PaywallType == SubscriptionTypeEnum.Charity ? viewModel.SubscriptionsListCharity : viewModel.SubscriptionsList;
            // A null list becomes an empty collection, so the layout is cleared and shows no
            // cards. Because a new collection is built every time, its reference never matches
            // _currentProducts, and GenerateLayout always moves the subscriptions onto it.
            var products = new ObservableCollection<ProductModel>(shown ?? new List<ProductModel>());
            GenerateLayout(ref products);
        }

        /// <summary>
        /// Builds one SubscriptionPackTemplate per product in SubscriptionPacksLayout and keeps the
        /// list in _currentProducts. A new list is watched instead of the old one: a change of a
        /// property shown on a card reaches the matching On…Changed handler.
        /// </summary>
        private void GenerateLayout(ref ObservableCollection<ProductModel>? products)
        {
            // When the same collection comes back, as it does from the product change handlers,
            // the subscriptions are kept and only the cards are rebuilt.
            if (!ReferenceEquals(products, _currentProducts))
            {
                // Detaching from the old items first keeps products that are no longer shown from
                // triggering rebuilds of this page.
                if (_currentProducts is not null)
                {
                    foreach (var product in _currentProducts)
                    {
                        product.PropertyChanged -= OnProductPropertyChanged;
                    }
                }

                foreach (var product in products)
                {
                    product.PropertyChanged += OnProductPropertyChanged;
                }

                _currentProducts = products;
            }

            // All cards are thrown away and made again, so a rebuild always reflects the current
            // order and count of the list. For example, three products give exactly three cards.
            SubscriptionPacksLayout.Children.Clear();
            foreach (var product in products)
            {
                // The product is both the card's binding source and the parameter its command
                // receives, so a tap reports which product was chosen.
                var template = new SubscriptionPackTemplate { BindingContext = product, CommandParameter = product };
                // With the page as source, the command follows whatever view model the page
                // currently has, not the product.
                template.SetBinding(SubscriptionPackTemplate.CommandProperty,
                    new Binding("BindingContext.SubscriptionPackSelectedCommand", source: this));
                // A popular product is shown in the card's light style.
                template.SetBinding(SubscriptionPackTemplate.IsLightProperty, CreateIsPopularBinding());
                template.SetBinding(SubscriptionPackTemplate.IsSelectedProperty, CreateSelectedBinding());
                template.SetBinding(SubscriptionPackTemplate.PriceProperty, CreatePriceTextBinding());
                template.SetBinding(SubscriptionPackTemplate.PricePerMonthProperty, CreatePricePerMonthBinding());
                template.SetBinding(SubscriptionPackTemplate.PromotionsProperty, CreateProductPromotionBinding());
                template.SetBinding(SubscriptionPackTemplate.TitleTextProperty, CreateTitleBinding());
                SubscriptionPacksLayout.Children.Add(template);
            }
        }

        /// <summary>
        /// Only the six properties that cards display lead to a rebuild; any other property change
        /// of a product is ignored.
        /// </summary>
        private void OnProductPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ProductModel.IsPopular): OnIsPopularChanged(sender, e); break;
                case nameof(ProductModel.Selected): OnSelectedChanged(sender, e); break;
                case nameof(ProductModel.PriceText): OnPriceTextChanged(sender, e); break;
                case nameof(ProductModel.PricePerMonth): OnPricePerMonthChanged(sender, e); break;
                case nameof(ProductModel.ProductPromotion): OnProductPromotionChanged(sender, e); break;
                case nameof(ProductModel.Title): OnTitleChanged(sender, e); break;
            }
        }

        /// <summary>
        /// This handler and the five below are identical. Passing the stored field by reference
        /// makes the ReferenceEquals check in GenerateLayout true, so the subscriptions stay as
        /// they are and only the cards are rebuilt.
        /// </summary>
        private void OnIsPopularChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        /// <summary>
        /// The collection whose products are currently subscribed and shown. It stays null until
        /// the first list arrives from the view model, which keeps the handlers from rebuilding
        /// before then.
        /// </summary>
        ObservableCollection<ProductModel>? _currentProducts;

        private void OnSelectedChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        private void OnPriceTextChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        private void OnPricePerMonthChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        private void OnProductPromotionChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        private void OnTitleChanged(object bindable, EventArgs e)
        {
            if (_currentProducts is not null)
            {
                GenerateLayout(ref _currentProducts);
            }
        }

        /// <summary>
        /// This factory and the five below share one pattern. The getter returns the value paired
        /// with true, or default (false, no value) when the card has no product. The setter writes
        /// a value coming back from the card onto the product and ignores a missing product. The
        /// single handler entry tells the binding to re-read when the product raises a change for
        /// that property name.
        /// </summary>
        private static TypedBinding<ProductModel, bool> CreateIsPopularBinding()
        {
            return new TypedBinding<ProductModel, bool>(
                static product => product is not null ? (product.IsPopular, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.IsPopular = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.IsPopular)) });
        }

        /// <summary>
        /// Ties the card's selected state to the product's Selected flag in both directions that
        /// the binding mode allows.
        /// </summary>
        private static TypedBinding<ProductModel, bool> CreateSelectedBinding()
        {
            return new TypedBinding<ProductModel, bool>(
                static product => product is not null ? (product.Selected, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.Selected = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.Selected)) });
        }

        private static TypedBinding<ProductModel, string> CreatePriceTextBinding()
        {
            return new TypedBinding<ProductModel, string>(
                static product => product is not null ? (product.PriceText, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.PriceText = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.PriceText)) });
        }

        private static TypedBinding<ProductModel, string> CreatePricePerMonthBinding()
        {
            return new TypedBinding<ProductModel, string>(
                static product => product is not null ? (product.PricePerMonth, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.PricePerMonth = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.PricePerMonth)) });
        }

        /// <summary>
        /// The promotions are passed to the card as the product's own sequence, which is not copied
        /// here.
        /// </summary>
        private static TypedBinding<ProductModel, IEnumerable<ProductPromotionModel>> CreateProductPromotionBinding()
        {
            return new TypedBinding<ProductModel, IEnumerable<ProductPromotionModel>>(
                static product => product is not null ? (product.ProductPromotion, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.ProductPromotion = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.ProductPromotion)) });
        }

        /// <summary>
        /// Supplies the card's heading from the product title.
        /// </summary>
        private static TypedBinding<ProductModel, string> CreateTitleBinding()
        {
            return new TypedBinding<ProductModel, string>(
                static product => product is not null ? (product.Title, true) : default,
                static (product, value) =>
                {
                    if (product is not null)
                    {
                        product.Title = value;
                    }
                },
                new[] { new Tuple<Func<ProductModel, object>, string>(static product => product, nameof(ProductModel.Title)) });
        }
    }
}
