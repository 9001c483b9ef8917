// Stand-in for SkiaSharp.Views.Maui.Handlers' SKCanvasViewHandler: the handler registered for canvas views; without a platform it has no native view to make.
using Microsoft.Maui.Handlers;
using SkiaSharp.Views.Maui.Controls;

namespace SkiaSharp.Views.Maui.Handlers;

public class SKCanvasViewHandler : ViewHandler<SKCanvasView, object>
{
    public SKCanvasViewHandler() : base(ViewMapper)
    {
    }

    protected override object CreatePlatformView() => new();
}
