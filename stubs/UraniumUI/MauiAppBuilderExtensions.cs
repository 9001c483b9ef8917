// Stand-in for UraniumUI's builder extension UseUraniumUI(); the controls need no handler of their own here.
namespace UraniumUI;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseUraniumUI(this MauiAppBuilder builder) => builder;
}
