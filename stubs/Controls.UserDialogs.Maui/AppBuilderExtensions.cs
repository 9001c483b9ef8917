// Stand-in for Controls.UserDialogs.Maui: the builder extension a start-up may call; the stand-in needs no registration.
using Microsoft.Maui.Hosting;

namespace Controls.UserDialogs.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseUserDialogs(this MauiAppBuilder builder) => builder;
}
