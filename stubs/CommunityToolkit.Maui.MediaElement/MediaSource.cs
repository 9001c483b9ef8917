// Stand-in for CommunityToolkit.Maui.Views.MediaSource: what MediaElement plays, made from a URL or path string.
namespace CommunityToolkit.Maui.Views;

public class MediaSource
{
    MediaSource(string path) => Path = path;

    public string Path { get; }

    public static MediaSource FromUri(string uri) => new(uri);

    public static implicit operator MediaSource(string source) => source is null ? null : new(source);

    public override string ToString() => Path;
}
