/*
 * Renders one subscription offer as a tappable card whose title, prices, promotions and tap
 * command come from bindable properties on this view. The constructor installs a control template
 * whose factory, CardLoader.LoadDataTemplate, builds a ButtonView holding a three-row grid. Every
 * bound value is read through a binding to the templated parent, so changing a property on this
 * view updates the built card. IsLight and IsSelected drive triggers that swap stroke colours,
 * text colours and radio images. Promotions feeds a bindable layout whose item views come from
 * PromotionLoader.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Devices;
using UraniumUI.Material.Controls;
using velvivan.Models.Product;

namespace velvivan.Views.Purchases.Templates {
    public partial class SubscriptionPackTemplate : TemplatedView {

        /// <summary>
        /// Bound to the card's TappedCommand, so a tap on the card runs this command with
        /// CommandParameter as its argument.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SubscriptionPackTemplate));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SubscriptionPackTemplate));

        public static readonly BindableProperty TitleTextProperty =
            BindableProperty.Create(nameof(TitleText), typeof(string), typeof(SubscriptionPackTemplate));

        public static readonly BindableProperty PriceProperty =
            BindableProperty.Create(nameof(Price), typeof(string), typeof(SubscriptionPackTemplate));

        public static readonly BindableProperty PricePerMonthProperty =
            BindableProperty.Create(nameof(PricePerMonth), typeof(string), typeof(SubscriptionPackTemplate));

        /// <summary>
        /// Becomes the ItemsSource of the promotions stack, which builds one item view per element.
        /// </summary>
        public static readonly BindableProperty PromotionsProperty =
            BindableProperty.Create(nameof(Promotions), typeof(IEnumerable<ProductPromotionModel>), typeof(SubscriptionPackTemplate));

        /// <summary>
        /// The light card (dark text on a light stroke) marks the popular product.
        /// </summary>
        public static readonly BindableProperty IsLightProperty =
            BindableProperty.Create(nameof(IsLight), typeof(bool), typeof(SubscriptionPackTemplate), false);

        /// <summary>
        /// Acts only through the selected triggers, which pick a stroke and radio image separately
        /// for each IsLight value.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SubscriptionPackTemplate), false);

        public ICommand Command {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public string TitleText {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public string Price {
            get => (string)GetValue(PriceProperty);
            set => SetValue(PriceProperty, value);
        }

        public string PricePerMonth {
            get => (string)GetValue(PricePerMonthProperty);
            set => SetValue(PricePerMonthProperty, value);
        }

        public IEnumerable<ProductPromotionModel> Promotions {
            get => (IEnumerable<ProductPromotionModel>)GetValue(PromotionsProperty);
            set => SetValue(PromotionsProperty, value);
        }

        public bool IsLight {
            get => (bool)GetValue(IsLightProperty);
            set => SetValue(IsLightProperty, value);
        }

        public bool IsSelected {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// The card is the control template built by CardLoader; its bindings all read the properties
        /// above.
        /// </summary>
        public SubscriptionPackTemplate() {
            // The template calls LoadDataTemplate on this one CardLoader each time it builds the
            // card; parentValues stays null there because the card root has no ancestors in the
            // built tree.
            ControlTemplate = new ControlTemplate(new CardLoader { root = this }.LoadDataTemplate);
        }

        /// <summary>
        /// Builds one promotion item of the card's promotions list.
        /// </summary>
        private sealed class PromotionLoader {

            internal SubscriptionPackTemplate root;

            /// <summary>
            /// Set by CardLoader before use to the item template followed by its containers,
            /// innermost first: template, promotions stack, grid, button.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                return CreatePromotionView();
            }
        }

        private sealed partial class CardLoader {

            internal SubscriptionPackTemplate root;

            /// <summary>
            /// The ancestors of the built tree; null for the card itself.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds the card top-down and returns the ButtonView as the template root; resources
            /// are looked up and the idiom checked on every call, so each call yields an
            /// independent tree.
            /// </summary>
            internal object LoadDataTemplate() {
                var button = new ButtonView();
                button.SetValue(VisualElement.BackgroundColorProperty, Resource("Transparent"));
                button.SetBinding(ButtonView.CommandParameterProperty, TemplatedBinding("CommandParameter"));
                button.SetValue(Border.StrokeProperty, Resource("Gray900"));
                button.SetValue(Border.StrokeShapeProperty, new RoundRectangle { CornerRadius = new CornerRadius(24, 24, 24, 24) });
                button.SetValue(VisualElement.StyleProperty, Resource("BaseButtonView"));
                button.SetBinding(ButtonView.TappedCommandProperty, TemplatedBinding("Command"));
                // Stroke combinations: Gray900 by default, Gray100 when IsLight, Gray600 when
                // selected and not light, Gray800 when selected and light.
                button.Triggers.Add(LightTrigger(typeof(ButtonView), Border.StrokeProperty, Resource("Gray100")));
                button.Triggers.Add(SelectedTrigger(typeof(ButtonView), "false", Border.StrokeProperty, Resource("Gray600")));
                button.Triggers.Add(SelectedTrigger(typeof(ButtonView), "true", Border.StrokeProperty, Resource("Gray800")));

                var grid = new Grid {
                    Margin = new Thickness(24),
                    ColumnDefinitions = {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    ColumnSpacing = 12,
                    RowDefinitions = {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };

                // The base image is the unselected negative variant; the triggers below replace it
                // for light, selected-dark and selected-light cards.
                var radioImage = new Image {
                    HeightRequest = 22,
                    Source = ImageSource.FromFile("radiocheck_unselected_negative.png")
                };
                // Column 1 is the Auto column, so the radio image sits in row 0 beside the title
                // and takes only its own width.
                Grid.SetColumn(radioImage, 1);
                radioImage.Triggers.Add(LightTrigger(typeof(Image), Image.SourceProperty, ImageSource.FromFile("radiocheck_unselected.png")));
                radioImage.Triggers.Add(SelectedTrigger(typeof(Image), "false", Image.SourceProperty, ImageSource.FromFile("radiocheck_selected_negative.png")));
                radioImage.Triggers.Add(SelectedTrigger(typeof(Image), "true", Image.SourceProperty, ImageSource.FromFile("radiocheck_selected.png")));
                grid.Children.Add(radioImage);

                // Row and column are left at 0, placing the title in the top-left cell of the star
                // column.
                var titleLabel = new Label {
                    Margin = new Thickness(0, 0, 0, 4),
                    HorizontalTextAlignment = TextAlignment.Start
                };
                titleLabel.SetValue(VisualElement.StyleProperty, Resource("DisplaySSemiboldCondensed"));
                titleLabel.SetBinding(Label.TextProperty, TemplatedBinding("TitleText"));
                titleLabel.SetValue(Label.TextColorProperty, Resource("BaseLight"));
                titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                titleLabel.Triggers.Add(LightTrigger(typeof(Label), Label.TextColorProperty, Resource("BaseDark")));
                grid.Children.Add(titleLabel);

                var priceGrid = new Grid {
                    ColumnDefinitions = {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    ColumnSpacing = 0,
                    RowDefinitions = {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    RowSpacing = 4
                };
                // Row 1, column 0: the price block sits under the title and keeps the star
                // column's width.
                Grid.SetRow(priceGrid, 1);

                var priceLabel = new Label();
                priceLabel.SetValue(VisualElement.StyleProperty, Resource("DisplayMMedium"));
                priceLabel.SetBinding(Label.TextProperty, TemplatedBinding("Price"));
                priceLabel.SetValue(Label.TextColorProperty, Resource("BaseLight"));
                priceLabel.VerticalTextAlignment = TextAlignment.End;
                priceLabel.Triggers.Add(LightTrigger(typeof(Label), Label.TextColorProperty, Resource("BaseDark")));
                priceGrid.Children.Add(priceLabel);

                // Visibility is fixed from the device idiom when the tree is built, not bound, so
                // on tablets and desktops this label stays hidden.
                var usersLabel = new Label {
                    Margin = new Thickness(0, 0, 0, 2),
                    IsVisible = DeviceInfo.Idiom == DeviceIdiom.Phone
                };
                Grid.SetColumn(usersLabel, 1);
                usersLabel.SetValue(VisualElement.StyleProperty, Resource("DisplaySRegular"));
                // The translated text for the "For2Users" key is resolved once here and set as a
                // plain value, so it does not follow later changes.
                var usersText = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension)new velvivan.Libraries.i18n.TranslateExtension {
                    Text = "For2Users"
                }).ProvideValue(new XamlServiceProvider());
                usersLabel.SetValue(Label.TextProperty, usersText);
                usersLabel.SetValue(Label.TextColorProperty, Resource("BaseLight"));
                usersLabel.VerticalTextAlignment = TextAlignment.End;
                usersLabel.Triggers.Add(LightTrigger(typeof(Label), Label.TextColorProperty, Resource("BaseDark")));
                priceGrid.Children.Add(usersLabel);

                var perMonthLabel = new Label {
                    IsVisible = DeviceInfo.Idiom == DeviceIdiom.Phone
                };
                // Row 1, column 0 of the price grid puts the per-month text under the price.
                Grid.SetRow(perMonthLabel, 1);
                perMonthLabel.SetValue(VisualElement.StyleProperty, Resource("DisplaySRegular"));
                // The format wraps the bound value in parentheses, e.g. PricePerMonth "4.99" is
                // shown as "(4.99)".
                perMonthLabel.SetBinding(Label.TextProperty, TemplatedBinding("PricePerMonth", "({0})"));
                perMonthLabel.SetValue(Label.TextColorProperty, Resource("Gray400"));
                perMonthLabel.VerticalTextAlignment = TextAlignment.Center;
                priceGrid.Children.Add(perMonthLabel);

                grid.Children.Add(priceGrid);

                var promotionsStack = new StackLayout {
                    Margin = new Thickness(0, 12, 0, 0)
                };
                // Row 2 with a column span of 2 lets the promotions run under the radio column
                // too, using the full card width.
                Grid.SetRow(promotionsStack, 2);
                Grid.SetColumnSpan(promotionsStack, 2);
                promotionsStack.SetBinding(BindableLayout.ItemsSourceProperty, TemplatedBinding("Promotions"));
                promotionsStack.Spacing = 12;

                // The item loader gets the same root, so item views are built with access to this
                // card's view.
                var promotionLoader = new PromotionLoader { root = root };
                var promotionTemplate = new DataTemplate(promotionLoader.LoadDataTemplate);
                // The template and the three containers go first, then any ancestors of the card;
                // for the card itself parentValues is null, so the result holds just these four.
                promotionLoader.parentValues = WithParents(parentValues, promotionTemplate, promotionsStack, grid, button);
                BindableLayout.SetItemTemplate(promotionsStack, promotionTemplate);
                grid.Children.Add(promotionsStack);

                // The grid becomes the button's content only after all children are added,
                // completing the tree before it is returned.
                button.SetValue(Border.ContentProperty, grid);
                return button;
            }

            /// <summary>
            /// Reads the application-level resource dictionary as a one-time value, not a dynamic
            /// resource, so later dictionary changes do not update an already built card.
            /// </summary>
            private static object Resource(string key) {
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// The path is resolved against the SubscriptionPackTemplate that owns the template,
            /// which is how every card element reaches the public properties.
            /// </summary>
            private static Binding TemplatedBinding(string path, string stringFormat = null) {
                return new Binding(path, stringFormat: stringFormat, source: RelativeBindingSource.TemplatedParent);
            }

            /// <summary>
            /// The single setter applies only while IsLight matches "True"; when the condition
            /// stops matching, the property returns to the value set on the element.
            /// </summary>
            private static DataTrigger LightTrigger(Type targetType, BindableProperty property, object value) {
                var trigger = new DataTrigger(targetType) {
                    Binding = TemplatedBinding("IsLight"),
                    Value = "True"
                };
                trigger.Setters.Add(new Setter { Property = property, Value = value });
                return trigger;
            }

            /// <summary>
            /// Both conditions must hold, so the setter applies only while IsSelected matches
            /// "true" and IsLight matches the given isLight string.
            /// </summary>
            private static MultiTrigger SelectedTrigger(Type targetType, string isLight, BindableProperty property, object value) {
                var trigger = new MultiTrigger(targetType);
                trigger.Conditions.Add(new BindingCondition { Binding = TemplatedBinding("IsSelected"), Value = "true" });
                trigger.Conditions.Add(new BindingCondition { Binding = TemplatedBinding("IsLight"), Value = isLight });
                trigger.Setters.Add(new Setter { Property = property, Value = value });
                return trigger;
            }

            /// <summary>
            /// Items come first and parents after them; e.g. two parents and four items give six
            /// slots with the items at 0 to 3 and the parents at 4 and 5.
            /// </summary>
            private static object[] WithParents(object[] parents, params object[] items) {
                // A null parents array counts as zero, so the result then holds only the items.
                var parentCount = parents?.Length ?? 0;
                var result = new object[parentCount + items.Length];
                Array.Copy(items, 0, result, 0, items.Length);
                if (parentCount > 0)
                    Array.Copy(parents, 0, result, items.Length, parentCount);
                return result;
            }
        }
    }
}
