// Stand-in for Prism.DryIoc.Maui: the UsePrism builder call through which the app's start hands its Prism configuration.
using Microsoft.Maui.Hosting;
using Prism.Ioc;

namespace Prism.DryIoc;

public static class PrismAppExtensions
{
    public static MauiAppBuilder UsePrism(this MauiAppBuilder builder, Action<PrismAppBuilder> configurePrism)
    {
        configurePrism(new PrismAppBuilder(builder));
        return builder;
    }
}
