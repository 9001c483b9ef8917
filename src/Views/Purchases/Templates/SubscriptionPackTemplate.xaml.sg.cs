/*
 * Builds, in code, the view for one product promotion: a rounded, bordered frame holding a grid
 * with an icon on the left and a title over a description on the right. The border color, image,
 * title and description are bound by property name to a ProductPromotionModel, so they show data
 * only once the frame's BindingContext is such a model. Colors and text styles come from
 * application-wide resources through FindResource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using velvivan.Models.Product;
using velvivan.Views.Templates.Base;

namespace velvivan.Views.Purchases.Templates {
    public partial class SubscriptionPackTemplate : TemplatedView {

        /// <summary>
        /// Each call returns a new, separate view tree. The bindings set below resolve against the
        /// BindingContext that the inner views inherit from the frame.
        /// </summary>
        private static object CreatePromotionView() {
            var frame = new Frame();
            var grid = new Grid();
            var image = new SvgPngImageTemplate();
            var titleLabel = new Label();
            var descriptionLabel = new Label();

            // With zero padding, the grid's 12-unit margin alone sets the inset from the border.
            frame.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(0));
            frame.SetValue(VisualElement.BackgroundColorProperty, FindResource("Transparent"));
            frame.SetBinding(Microsoft.Maui.Controls.Frame.BorderColorProperty, nameof(ProductPromotionModel.Color));
            frame.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 18f);
            frame.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
            // Clipping keeps the grid's content inside the 18-unit rounded corners.
            frame.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.IsClippedToBoundsProperty, true);

            grid.Margin = new Thickness(12);
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star));
            grid.ColumnSpacing = 8;
            grid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto));

            // Spanning both rows puts the 32x32 icon in the Auto column beside both labels, with 8
            // units of column spacing between them.
            Grid.SetRowSpan(image, 2);
            image.Margin = new Thickness(0, 4, 0, 0);
            image.SetValue(SvgPngImageTemplate.AspectProperty, Aspect.AspectFit);
            image.HeightRequest = 32;
            image.SetValue(SvgPngImageTemplate.ImageBackgroundColorProperty, FindResource("Transparent"));
            image.SetBinding(SvgPngImageTemplate.SourceProperty, nameof(ProductPromotionModel.Image));
            image.VerticalOptions = LayoutOptions.Start;
            image.WidthRequest = 32;
            grid.Children.Add(image);

            // Row is left at its default of 0, so the title sits above the description in row 1.
            Grid.SetColumn(titleLabel, 1);
            titleLabel.HorizontalTextAlignment = TextAlignment.Start;
            titleLabel.SetValue(VisualElement.StyleProperty, FindResource("DisplayMMedium"));
            titleLabel.SetBinding(Label.TextProperty, nameof(ProductPromotionModel.Title));
            titleLabel.SetValue(Label.TextColorProperty, FindResource("BaseLight"));
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(titleLabel);

            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumn(descriptionLabel, 1);
            descriptionLabel.HorizontalTextAlignment = TextAlignment.Start;
            descriptionLabel.SetValue(VisualElement.StyleProperty, FindResource("DisplaySRegular"));
            descriptionLabel.SetBinding(Label.TextProperty, nameof(ProductPromotionModel.Description));
            descriptionLabel.SetValue(Label.TextColorProperty, FindResource("Gray400"));
            descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(descriptionLabel);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Gives null when there is no current Application or the key is missing, so the property
        /// receives null instead of an exception being thrown.
        /// </summary>
        private static object FindResource(string key) {
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }
    }
}
