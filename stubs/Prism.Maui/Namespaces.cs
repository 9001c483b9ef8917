// Stand-in for Prism.Maui: Prism.Services and Prism.Common, imported by the app but used for nothing; a namespace exists only while it holds a type.
namespace Prism.Services
{
    internal static class NamespaceMarker { }
}

namespace Prism.Common
{
    internal static class NamespaceMarker { }
}
