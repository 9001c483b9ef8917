// Stand-in for SkiaSharp.Views.Maui.Controls' SKCanvasView: InvalidateSurface() paints onto a real SKSurface of the view's size and keeps the picture.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

    /// <summary>The picture the last paint produced; null until the view was painted at a positive size.</summary>
    public SKImage LastSnapshot { get; private set; }

    public void InvalidateSurface()
    {
        if (Width <= 0 || Height <= 0)
            return;

        var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
        using var surface = SKSurface.Create(info);
        OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
        LastSnapshot?.Dispose();
        LastSnapshot = surface.Snapshot();
    }

    protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        InvalidateSurface();
    }
}
