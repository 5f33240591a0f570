/*
 * Summarises a deck for the view models and fetches suggested decks from the web API.
 * GetAverageElixirCost works on view-model card slots. GetInfo builds a query through
 * RequestsHelper, sends it to the suggest endpoint and turns the returned JSON array into
 * CardContract items.
 */
using System;
using DeckSuggester.App.ViewModels;
using DeckSuggester.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeckSuggester.App.Helpers
{
    public static class DeckInformationProvider
    {
        /// <summary>
        /// Multiplies each suggestion's Score: with 5, a score of 0.6 gives a Power of 3.0. Because
        /// it is a writable static, changing it affects every later call.
        /// </summary>
        public static int PowerItemsCount = 5;

        public static string GetAverageElixirCost(IEnumerable<CardViewModel> cards)
        {
            var listCards = cards.ToList();

            var notEmptyCards = listCards.Count(c => !c.IsEmpty);
            // The average is shown only for a full deck; any empty slot makes the count differ
            // from Deck.DeckSize, and the method returns "n/a".
            if (notEmptyCards != Deck.DeckSize)
            {
                return "n/a";
            }

            return
                CardGroup.AverageCost(listCards.Select(c => c.Card).ToList()).ToString("F1");
        }

        public static async Task<IEnumerable<CardContract>> GetInfo(IEnumerable<Card> includedCards, IEnumerable<Card> cardsToExclude = null, int decksToSkip = 0, int decksToTake = 1)
        {
            var result = new List<CardContract>();

            var values = new Dictionary<string, string>();

            values.Add("skip", decksToSkip.ToString());
            values.Add("take", decksToTake.ToString());
            // A null exclusion list still sends the key, with an empty value; Ids are joined with
            // commas, so Ids 3 and 12 give "3,12".
            values.Add("exclude", (cardsToExclude == null) ? "" : string.Join(",", cardsToExclude.Select(x => x.Id.ToString())));
            values.Add("with", string.Join(",", includedCards.Select(x => x.Id.ToString())));

            var queryString = RequestsHelper.PrepareQueryString(values);

            var response = await RequestsHelper.SendRequestAsync(HttpMethodType.Get, "suggest", queryString);
            // A non-success status throws HttpRequestException before the body is parsed.
            response.EnsureSuccessStatusCode();
            var objResponse = JsonConvert.DeserializeObject<dynamic>(await response.Content.ReadAsStringAsync());
            foreach (var item in objResponse)
            {
                // Each element's Id holds card Ids joined by underscores, so "3_12_40" becomes [3,
                // 12, 40]; a non-numeric part makes int.Parse throw.
                result.Add(new CardContract
                {
                    Likes = item["Likes"],
                    DontLikes = item["DontLikes"],
                    Power = PowerItemsCount * (double)item["Score"],
                    CardsIds = ((string)item["Id"]).Split('_')
                        .Select(int.Parse)
                        .ToArray()
                });
            }

            return result;
        }

        /// <summary>
        /// Returns true when every card of each list is also found in the other list.
        /// </summary>
        /// <param name="listOne"> list of cards inside a given deck </param>
        /// <param name="listTwo"> list of cards inside a decks retrieved from db</param>
        /// <returns></returns>
        private static bool AreCardsEqual(List<Card> listOne, List<Card> listTwo)
        {
            var firstNotSecond = listOne.Except(listTwo).ToList();
            var secondNotFirst = listTwo.Except(listOne).ToList();

            return firstNotSecond.Count == 0 && secondNotFirst.Count == 0;
        }
    }
}
