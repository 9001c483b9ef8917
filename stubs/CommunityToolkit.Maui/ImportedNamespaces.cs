// Stand-in for CommunityToolkit.Maui: namespaces the app imports but takes nothing from; each needs a type to exist.
namespace CommunityToolkit.Maui.Extensions
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Layouts
{
    internal static class NamespaceMarker { }
}
