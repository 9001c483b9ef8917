/*
 * Draws a progress ring on a Skia canvas. Each of the four bindable properties repaints the view
 * when it changes. Each paint clears the canvas, turns Progress into a sweep angle, and builds a
 * one-off arc path and gradient stroke paint that are disposed after drawing.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace velvivan.Controls.Charts;

/// <summary>
/// Ring that fills clockwise from 12 o'clock with Progress (0 to 1), shaded from ProgressStartColor
/// to ProgressEndColor along the ring.
/// </summary>
public class CircleCountdown : SKCanvasView
{
    #region bindable properties
    public float Progress
    {
        get => (float)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    public Color ProgressStartColor
    {
        get => (Color)GetValue(ProgressStartColorProperty);
        set => SetValue(ProgressStartColorProperty, value);
    }

    public Color ProgressEndColor
    {
        get => (Color)GetValue(ProgressEndColorProperty);
        set => SetValue(ProgressEndColorProperty, value);
    }

    public float StrokeWidth
    {
        get => (float)GetValue(StrokeWidthProperty);
        set => SetValue(StrokeWidthProperty, value);
    }
    #endregion

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
        SKImageInfo info = args.Info;
        SKCanvas canvas = args.Surface.Canvas;
        canvas.Clear();

        // Progress outside 0..1 is clamped, so a full ring is the most that is drawn.
        var sweepAngle = 360f * Math.Clamp(Progress, 0f, 1f);
        // Returning after Clear makes a ring from an earlier paint disappear when Progress drops
        // to zero or below.
        if (sweepAngle <= 0) return;

        SKPoint center = new(info.Width / 2f, info.Height / 2f);
        // The stroke is centred on the path, so half of it is kept inside the canvas.
        var radius = Math.Min(info.Width, info.Height) / 2f - StrokeWidth / 2f;
        // For a 200 by 100 canvas with StrokeWidth 4: center is (100, 50), radius is 50 - 2 = 48,
        // and rect runs from (52, 2) to (148, 98).
        SKRect rect = new(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);

        using var path = new SKPath();
        // Skia measures angles clockwise from 3 o'clock, so -90 starts the arc at 12 o'clock;
        // Progress 0.25 gives a 90 degree arc ending at 3 o'clock.
        path.AddArc(rect, -90, sweepAngle);

        // The sweep gradient starts at 3 o'clock, so it is rotated to start where the ring starts.
        using var paint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = StrokeWidth,
            StrokeCap = SKStrokeCap.Round,
            Shader = SKShader.CreateSweepGradient(center,
                [ProgressStartColor.ToSKColor(), ProgressEndColor.ToSKColor()],
                null,
                SKMatrix.CreateRotationDegrees(-90, center.X, center.Y))
        };

        // The gradient spans the full circle whatever the sweep, so at Progress 0.5 the arc ends
        // on the colour halfway between start and end.
        canvas.DrawPath(path, paint);
    }

    #region bindable properties
    /// <summary>
    /// With the default of 0, OnPaintSurface draws nothing until Progress is set.
    /// </summary>
    public static readonly BindableProperty ProgressProperty =
        BindableProperty.Create(nameof(Progress),
            typeof(float),
            typeof(CircleCountdown),
            0f,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty ProgressStartColorProperty =
        BindableProperty.Create(nameof(ProgressStartColor),
            typeof(Color),
            typeof(CircleCountdown),
            Colors.Black,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty ProgressEndColorProperty =
        BindableProperty.Create(nameof(ProgressEndColor),
            typeof(Color),
            typeof(CircleCountdown),
            Colors.Black,
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// Measured in canvas pixels, because OnPaintSurface compares it with the pixel sizes in
    /// args.Info.
    /// </summary>
    public static readonly BindableProperty StrokeWidthProperty =
        BindableProperty.Create(nameof(StrokeWidth),
            typeof(float),
            typeof(CircleCountdown),
            4f,
            propertyChanged: OnPropertyChanged);
    #endregion

    /// <summary>
    /// Shared by all four properties; InvalidateSurface queues a repaint rather than drawing at
    /// once.
    /// </summary>
    static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
    {
        (bindable as CircleCountdown)?.InvalidateSurface();
    }
}
