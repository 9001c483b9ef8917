// Stand-in for Prism.DryIoc.Maui (DryIoc): DryIoc.ImTools' FindFirst extension; it also makes the DryIoc namespace exist.
namespace DryIoc.ImTools;

public static class ArrayTools
{
    /// <summary>The first item matching the condition, or default when none does.</summary>
    public static T FindFirst<T>(this IEnumerable<T> source, Func<T, bool> condition)
    {
        foreach (var item in source)
            if (condition(item)) return item;
        return default;
    }
}
