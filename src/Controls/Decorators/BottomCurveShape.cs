using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using velvivan.Utils;

namespace velvivan.Controls.Decorators;

/// <summary>
/// Laid over the bottom of a card's image: fills an arch in the card's light colour (BaseLight) that
/// rises from both bottom corners to CurveHeight in the middle, so the panel below seems to curve up
/// into the image.
/// </summary>
public class BottomCurveShape : SKCanvasView
{
    private const float CurveHeight = 24;

    public BottomCurveShape()
    {
        InputTransparent = true;
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
        SKImageInfo info = args.Info;
        SKCanvas canvas = args.Surface.Canvas;
        canvas.Clear();

        using var path = new SKPath();
        path.MoveTo(0, info.Height);
        // A quadratic curve reaches half its control point's height, so the control point sits at
        // twice the curve height.
        path.QuadTo(info.Width / 2f, info.Height - 2 * CurveHeight, info.Width, info.Height);
        path.Close();

        using var paint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Color = ResourcesUtils.GetColorByKey("BaseLight").ToSKColor()
        };

        canvas.DrawPath(path, paint);
    }
}
