/*
 * Draws a pie whose slice angles are proportional to each ChartData item's Value, starting at 0°
 * (the right-hand side) and going clockwise in list order. Each slice is filled with the item's
 * color and outlined with PieBorderColor at StrokeWidth. When AddAngleSeparation is on, a 5° wedge
 * in PieSeparationBorderColor follows every slice, and the value-based slices shrink to make room.
 * Only replacing ChartData invalidates the surface; the other properties are read at the next
 * paint.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace velvivan.Controls.Charts;
public class PieChart : SKCanvasView
{
    #region bindable properties
    public List<ChartData> ChartData
    {
        get => (List<ChartData>)GetValue(ChartDataProperty);
        set
        {
            // Returns early for the same instance, so an in-place edit of the list followed by
            // reassigning it does not trigger a redraw.
            if (Equals(this.ChartData, value))
                return;

            SetValue(ChartDataProperty, value);
            OnPropertyChanged();
        }
    }

    public int StrokeWidth
    {
        get => (int)GetValue(StrokeWidthProperty);
        set
        {
            if (StrokeWidth == value)
                return;

            SetValue(StrokeWidthProperty, value);
            OnPropertyChanged();
        }
    }

    public Color PieBorderColor
    {
        get => (Color)GetValue(PieBorderColorProperty);
        set
        {
            if (Equals(PieBorderColor, value))
                return;

            SetValue(PieBorderColorProperty, value);
            OnPropertyChanged();
        }
    }

    public bool AddAngleSeparation
    {
        get => (bool)GetValue(AddAngleSeparationProperty);
        set
        {
            if (AddAngleSeparation == value)
                return;

            SetValue(AddAngleSeparationProperty, value);
            OnPropertyChanged();
        }
    }

    public Color PieSeparationBorderColor
    {
        get => (Color)GetValue(PieSeparationBorderColorProperty);
        set
        {
            if (Equals(PieSeparationBorderColor, value))
                return;

            SetValue(PieSeparationBorderColorProperty, value);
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

        DrawPieChart(info, canvas);
    }

    private void DrawPieChart(SKImageInfo info, SKCanvas canvas)
    {
        // A null or empty list leaves only the just-cleared canvas.
        if (ChartData == null || ChartData.Count == 0) return;

        // The sum of all values is the denominator for every slice's share of the circle.
        var total = ChartData.Sum(item => item.Value);
        
        SKPoint center = new(info.Width / 2, info.Height / 2);
        // Integer halving, then 2 pixels in from the smaller half: a 200 by 300 canvas gives 100 -
        // 2 = 98, and that one rect is reused for every arc.
        var radius = Math.Min(info.Width / 2, info.Height / 2) - 2;
        SKRect rect = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
        var angle = 0f;

        // Draw each slice of the pie chart
        foreach (var item in ChartData)
        {
            // Values 1, 1, 2 give a total of 4. Without separation they sweep 90°, 90° and 180°.
            // With separation, 360 - 5·3 = 345 is shared out as 86.25°, 86.25° and 172.5°, and the
            // three 5° gaps bring the total back to 360°.
            var sweepAngle = ((360f - (AddAngleSeparation ? 5f * ChartData.Count : 0f)) * item.Value) / total;
            SKPath path = new SKPath();
            SKPaint fillPaint = new SKPaint();
            // This strokePaint is also used below to outline the gap wedge that follows this
            // slice.
            SKPaint strokePaint = new SKPaint();

            path.MoveTo(center);
            path.ArcTo(rect, angle, sweepAngle, false);
            path.Close();

            fillPaint.Style = SKPaintStyle.Fill;
            fillPaint.Color = item.Color;

            strokePaint.Style = SKPaintStyle.Stroke;
            strokePaint.StrokeWidth = StrokeWidth;
            strokePaint.Color = PieBorderColor.ToSKColor();

            canvas.Save();
            canvas.DrawPath(path, fillPaint);
            canvas.DrawPath(path, strokePaint);
            canvas.Restore();

            // The angle accumulates, so each slice starts where the previous slice, or its gap,
            // ended.
            angle += sweepAngle;

            // pie separation
            if (AddAngleSeparation == false) continue;

            // The gaps are taken from the value-based sweeps so the full circle is 360°, and a
            // gap also follows the last slice.
            sweepAngle = 5; // width of separation

            path = new SKPath();
            fillPaint = new SKPaint();

            path.MoveTo(center);
            path.ArcTo(rect, angle, sweepAngle, false);
            path.Close();

            fillPaint.Style = SKPaintStyle.Fill;
            fillPaint.Color = PieSeparationBorderColor.ToSKColor();

            canvas.Save();
            canvas.DrawPath(path, fillPaint);
            // The gap wedge reuses the slice's strokePaint, so it gets the same border color and
            // width as the slices.
            canvas.DrawPath(path, strokePaint);
            canvas.Restore();

            angle += sweepAngle;

        }
    }

    #region bindable properties
    /// <summary>
    /// The default list is created once and serves as the default for every instance that sets
    /// none. This is the only property here with a change callback.
    /// </summary>
    public static readonly BindableProperty ChartDataProperty =
        BindableProperty.Create(nameof(ChartData),
            typeof(List<ChartData>),
            typeof(PieChart),
            new List<ChartData>(), 
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// StrokeWidth and the properties after it register no change callback, so changing them alone
    /// does not invalidate the surface.
    /// </summary>
    public static readonly BindableProperty StrokeWidthProperty =
        BindableProperty.Create(nameof(StrokeWidth),
            typeof(int),
            typeof(PieChart),
            2);

    public static readonly BindableProperty PieBorderColorProperty =
        BindableProperty.Create(nameof(PieBorderColor),
            typeof(Color),
            typeof(PieChart),
            Colors.DimGray);

    public static readonly BindableProperty AddAngleSeparationProperty =
        BindableProperty.Create(nameof(AddAngleSeparation),
            typeof(bool),
            typeof(PieChart),
            false);


    public static readonly BindableProperty PieSeparationBorderColorProperty =
        BindableProperty.Create(nameof(PieSeparationBorderColor),
            typeof(Color),
            typeof(PieChart),
            Colors.Transparent);
    #endregion
    /// <summary>
    /// Runs for every change to ChartDataProperty, including SetValue calls from bindings that
    /// bypass the wrapper setter; InvalidateSurface queues a repaint through OnPaintSurface.
    /// </summary>
    static void OnPropertyChanged(BindableObject bindable,
        object oldVal, object newVal)
    {
        (bindable as PieChart)?.InvalidateSurface();
    }


}
