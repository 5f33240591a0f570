/*
 * Describes a deck by its card ids plus user data: favorite flag, name, rating and win/loss
 * counts. The ids are sorted ascending before ToDeckInfoId derives the Id from them. Equality and
 * hashing use only Id. From and ToDeck convert between Card lists and this form, with ToDeck
 * resolving ids against CardsRepository.Cards.
 */
using System.Collections.Generic;
using System.Linq;
using DeckSuggester.Model;

namespace DeckSuggester.App.Infrastructure
{
    public class DeckInfo
    {
        public DeckInfo()
        {

        }

        public DeckInfo(IEnumerable<int> cardIDs)
        {
            if (cardIDs == null)
            {
                throw new System.NullReferenceException("cardIDs");
            }
            // Cards keeps a deferred sorted query over the caller's sequence rather than a copy;
            // only the Id is computed from a snapshot.
            Cards = cardIDs.OrderBy(i => i);
            Id = Cards.ToList().ToDeckInfoId();
        }

        public string Id { get; set; }
        public IEnumerable<int> Cards { get; set; }

        public bool IsFavorite { get; set; }
        public string Name { get; set; }
        public UserRating UserRating { get; set; }
        public int Wins { get; set; }
        public int Losses { get; set; }

        internal static DeckInfo From(IEnumerable<Card> cards)
        {
            var cardsList = cards.ToList();
            if (cardsList.Count != Deck.DeckSize)
            {
                throw new System.InvalidOperationException("Invalid deck size");
            }

            return new DeckInfo(cardsList.Select(vm => vm.Id));
        }

        internal static Deck ToDeck(DeckInfo info)
        {
            var allCards = CardsRepository.Cards.ToDictionary(card => card.Id);

            // Throws KeyNotFoundException when an id is missing from the loaded cards, and
            // ToDictionary throws if two loaded cards share an Id.
            return new Deck(info.Cards.Select(id => allCards[id]).ToList());
        }

        public override bool Equals(object obj)
        {
            var info = obj as DeckInfo;
            if (info == null)
            {
                return false;
            }

            return Id.Equals(info.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
