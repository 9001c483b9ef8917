// Stand-in for CommunityToolkit.Maui: the builder extension MauiProgram calls; the stand-in's types need no registration.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
