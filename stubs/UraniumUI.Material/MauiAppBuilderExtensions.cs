// Stand-in for UraniumUI.Material's builder extension UseUraniumUIMaterial(); the controls need no handler of their own here.
namespace UraniumUI;

public static class MaterialMauiAppBuilderExtensions
{
    public static MauiAppBuilder UseUraniumUIMaterial(this MauiAppBuilder builder) => builder;
}
