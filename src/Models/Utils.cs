using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace velvivan.Models;

/// <summary>
/// Utilities for formatting strings.
/// </summary>
public class Utils
{
    /// <summary>
    /// Formats a string with a dictionary of key-value pairs.
    /// </summary>
    /// <param name="formatString"> The format string. </param>
    /// <param name="valueDict"> The dictionary of key-value pairs. </param>
    public static string FormatFromDictionary(string formatString, Dictionary<string, object> valueDict)
    {
        // Placeholder numbers follow the dictionary's enumeration order, starting at 0.
        var count = 0;
        var formatBuilder = new StringBuilder(formatString);
        var keyToInt = new Dictionary<string, int>();
        foreach (var keyValuePair in valueDict)
        {
            // Replaces each named placeholder with its index, e.g. "{name}" with "{0}"; literal
            // braces elsewhere still reach string.Format and must be escaped.
            formatBuilder = formatBuilder.Replace("{" + keyValuePair.Key + "}", "{" + count + "}");
            keyToInt.Add(keyValuePair.Key, count);
            count += 1;
        }

        // Sorts the values by the index given to their key, so each "{n}" gets the matching value.
        var reorderedValues = valueDict.OrderBy(x => keyToInt[x.Key]).Select(x => x.Value).ToArray();
        // A named placeholder not in the dictionary is left as it is, and string.Format then
        // throws FormatException.
        return string.Format(formatBuilder.ToString(), reorderedValues);
    }
}
