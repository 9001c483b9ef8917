// Stand-in for CommunityToolkit.Maui.MediaElement: the builder extension MauiProgram calls; the stand-in needs no registration.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class MediaElementAppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkitMediaElement(this MauiAppBuilder builder) => builder;
}
