using System.Collections.Generic;

namespace EyeSim.Utils
{
    /// <summary>
    /// Text helpers for messages.
    /// </summary>
    public static class Print
    {
        // Joins the items with the separator, e.g. ("a", "b") with ", " gives "a, b".
        public static string Quibble(IEnumerable<string> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
