/*
 * Draws categories as equal-angle pie slices in ascending Order, starting at the top and running
 * clockwise. Each paint makes two passes over the same slices. The first pass draws every slice at
 * full radius in a fixed light fill as a backdrop frame. The second pass scales each slice's
 * radius by its CoupleQuiz value and fills it with the category's PrimaryColor, so each scaled
 * wedge sits over its own full-size wedge. Replacing CategoryStats invalidates the surface through
 * the static change callback, which leads to the next OnPaintSurface.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using velvivan.Models.Categories;

namespace velvivan.Controls.Charts;
public class CoupleBalanceChart : SKCanvasView
{
    #region bindable properties
    public List<CategoryModel> CategoryStats
    {
        get => (List<CategoryModel>)GetValue(CategoryStatsProperty);
        set
        {
            // Returns early for the same instance, so editing the list in place and then
            // reassigning it does not redraw. The redraw itself comes from the callback on
            // CategoryStatsProperty, which also runs when bindings call SetValue directly.
            if (Equals(CategoryStats, value))
                return;

            SetValue(CategoryStatsProperty, value);
            OnPropertyChanged();
        }
    }

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorColorProperty);
        set
        {
            if (Equals(BorderColor, value))
                return;

            SetValue(BorderColorColorProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
        SKImageInfo info = args.Info;
        SKSurface surface = args.Surface;
        SKCanvas canvas = surface.Canvas;
        canvas.Clear();

        // The frame pass must run first so the scaled slices are painted on top of it.
        DrawPieChart(info, canvas, true);
        DrawPieChart(info, canvas);
    }

    private void DrawPieChart(SKImageInfo info, SKCanvas canvas, bool externalFrame = false)
    {
        // A null or empty list leaves only the just-cleared canvas.
        if (CategoryStats == null || CategoryStats.Count == 0) return;

        var orderedCategories = CategoryStats.OrderBy(category => category.Order).ToList();

        SKPoint center = new(info.Width / 2, info.Height / 2);
        var angle = -90f;
        // For example, four categories give 90° each. Starting at -90 (top), the first slice spans
        // top to right, because Skia angles grow clockwise on screen.
        float sweepAngle = 360f / orderedCategories.Count;

        foreach (CategoryModel category in orderedCategories)
        {
            SKPath path = new SKPath();
            SKPaint fillPaint = new SKPaint();
            SKPaint strokePaint = new SKPaint();
            // Integer halving, then 2 pixels in from the smaller half: a 301 by 400 canvas gives
            // 150 - 2 = 148.
            float radius = Math.Min(info.Width / 2, info.Height / 2) - 2;

            if (category.CoupleQuiz != null && !externalFrame)
            {
                // Only the inner pass scales, so a FloatValue of 0.5 turns 148 into 74; a null
                // CoupleQuiz keeps the full radius.
                radius = radius * category.CoupleQuiz.FloatValue;
            }

            SKRect rect = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
            path.MoveTo(center);
            path.ArcTo(rect, angle, sweepAngle, false);
            path.Close();

            fillPaint.Style = SKPaintStyle.Fill;
            // PrimaryColor must be a string SKColor.Parse accepts, such as "#RRGGBB".
            fillPaint.Color = SKColor.Parse(externalFrame ? "#F6F3F0" : category.PrimaryColor);

            strokePaint.Style = SKPaintStyle.Stroke;
            strokePaint.StrokeWidth = 7;
            strokePaint.Color = BorderColor.ToSKColor();

            canvas.Save();
            canvas.DrawPath(path, fillPaint);
            canvas.DrawPath(path, strokePaint);
            canvas.Restore();

            angle += sweepAngle;
        }
    }

    #region bindable properties

    /// <summary>
    /// The default list is created once here and serves as the default for every instance that sets
    /// none.
    /// </summary>
    public static readonly BindableProperty CategoryStatsProperty =
        BindableProperty.Create(nameof(CategoryStats),
            typeof(List<CategoryModel>),
            typeof(CoupleBalanceChart),
            new List<CategoryModel>(),
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// No change callback is registered, so setting BorderColor alone does not invalidate the
    /// surface; the color is read at the next paint.
    /// </summary>
    public static readonly BindableProperty BorderColorColorProperty =
        BindableProperty.Create(nameof(BorderColor),
            typeof(Color),
            typeof(CoupleBalanceChart),
            Colors.Transparent);
    #endregion
    static void OnPropertyChanged(BindableObject bindable,
        object oldVal, object newVal)
    {
        (bindable as CoupleBalanceChart)?.InvalidateSurface();
    }
}
