/*
 * Builds a deck identifier by sorting card ids ascending, writing each with at least two digits
 * and joining them with underscores, e.g. [12, 3, 7] gives "03_07_12"; an empty list gives an
 * empty string.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeckSuggester.Model
{
    public static class DeckInfoEx
    {
        public static string ToDeckInfoId(this List<int> ids)
        {
            var id = string.Empty;
            foreach (int i in ids.OrderBy(i => i))
            {
                if (!string.IsNullOrEmpty(id))
                {
                    id += "_";
                }

                id += i.ToString("00");
            }

            return id;
        }

        public static string ToDeckInfoId(this List<Card> cards)
        {
            return cards.Select(card => card.Id).ToList().ToDeckInfoId();
        }
    }
}
