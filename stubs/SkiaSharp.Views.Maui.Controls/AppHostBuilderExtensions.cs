// Stand-in for SkiaSharp.Views.Maui's builder extension UseSkiaSharp(): registers the canvas view's handler.
using SkiaSharp.Views.Maui.Handlers;

namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) =>
        builder.ConfigureMauiHandlers(h => h.AddHandler<SKCanvasView, SKCanvasViewHandler>());
}
