// Stand-in for FFImageLoading's builder extension UseFFImageLoading(); CachedImage is an Image, so it needs no handler of its own here.
namespace FFImageLoading.Maui;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
}
