// Stand-in for Microsoft.Maui.Controls.Compatibility.Hosting: the namespace MauiProgram imports and its UseMauiCompatibility; the app renders nothing through the compatibility layer.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
}
