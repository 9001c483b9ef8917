// Stand-in for FFImageLoading.Compat.Svg.Maui's SvgCachedImage: a CachedImage for svg sources.
using FFImageLoading.Maui;

namespace FFImageLoading.Svg.Maui;

public class SvgCachedImage : CachedImage
{
}
