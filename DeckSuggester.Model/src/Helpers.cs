/*
 * Compares two sequences as sets, ignoring order and duplicates, so [1, 1, 2] equals [2, 1].
 */
using System.Collections.Generic;

namespace DeckSuggester.Model
{
    public static class Helpers
    {
        public static bool ScrambledEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            var set1 = new HashSet<T>(list1);
            var set2 = new HashSet<T>(list2);

            return set1.SetEquals(set2);
        }
    }
}
