/*
 * Draws one thick S-shaped cubic Bézier stroke across the whole canvas in a bindable color,
 * running from the top-left to the bottom-right corner, or from the top-right to the bottom-left
 * when IsRotate is true. Setting either bindable property calls InvalidateSurface, so the next
 * OnPaintSurface clears the canvas and draws the curve again.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace velvivan.Views.Journeys.Templates
{
    public class SkiaCurveMap : SKCanvasView
    {
        public Color CategoryColor
        {
            get => (Color)GetValue(CategoryColorProperty);
            // The early return on an equal value skips SetValue and OnPropertyChanged, so binding
            // notifications fire only on a real change.
            set
            {
                if (Equals(CategoryColor, value))
                    return;
                SetValue(CategoryColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The propertyChanged callback asks for a repaint, and the "as" cast makes it do nothing
        /// for any bindable that is not a SkiaCurveMap.
        /// </summary>
        public static readonly BindableProperty CategoryColorProperty =
            BindableProperty.Create(
                "CategoryColor",
                typeof(Color),
                typeof(MapItemTemplate),
                defaultValue: Color.FromArgb("#F6F3F0"),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as SkiaCurveMap)?.InvalidateSurface());

        public bool IsRotate
        {
            get => (bool)GetValue(IsRotateProperty);
            set
            {
                if (IsRotate == value)
                    return;
                SetValue(IsRotateProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty IsRotateProperty =
            BindableProperty.Create(
                "IsRotate",
                typeof(bool),
                typeof(MapItemTemplate),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as SkiaCurveMap)?.InvalidateSurface());

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            // Clearing first keeps the previous curve from showing under the new one after a
            // property change.
            canvas.Clear();
            DrawCurveRightShape(info, canvas);
        }

        private void DrawCurveRightShape(SkiaSharp.SKImageInfo info, SkiaSharp.SKCanvas canvas)
        {
            var path = new SkiaSharp.SKPath();
            int width = info.Width;
            int height = info.Height;

            // Example: a 300×90 surface gives verticalOffset 30 (integer division) and control x
            // values of 60 and 240, so the unrotated curve goes (0,0) → (60,60), (240,30) →
            // (300,90).
            int verticalOffset = height / 3;
            double leftControlX = width * 0.2;
            double rightControlX = width * 0.8;

            // This branch mirrors the curve horizontally: the start point and both control points
            // are reflected, giving (300,0) → (240,60), (60,30) → (0,90) for the same 300×90
            // surface.
            if (IsRotate)
            {
                path.MoveTo(width, 0);

                path.CubicTo(
                    new SkiaSharp.SKPoint((int)rightControlX, height - verticalOffset),
                    new SkiaSharp.SKPoint((int)leftControlX, verticalOffset),
                    new SkiaSharp.SKPoint(0, height));
            }
            else
            {
                path.MoveTo(0, 0);

                path.CubicTo(
                    new SkiaSharp.SKPoint((int)leftControlX, height - verticalOffset),
                    new SkiaSharp.SKPoint((int)rightControlX, verticalOffset),
                    new SkiaSharp.SKPoint(width, height));
            }

            // The stroke is centered on the path, so near the corner endpoints part of the
            // 14-pixel width falls outside the canvas.
            SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint
            {
                Style = SkiaSharp.SKPaintStyle.Stroke,
                Color = CategoryColor.ToSKColor(),
                StrokeWidth = 14
            };

            canvas.DrawPath(path, paint);
        }
    }
}
