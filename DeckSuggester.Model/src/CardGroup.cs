/*
 * Holds a sequence of cards and treats two groups as equal by card content: equality is delegated
 * to Helpers.ScrambledEquals, and the hash sorts per-card hashes so card order does not change it.
 * It also derives the largest arena, the average nonzero cost, a name list and an id string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeckSuggester.Model
{
    public class CardGroup
    {
        public CardGroup(IEnumerable<Card> cards)
        {
            if (cards == null)
            {
                throw new ArgumentNullException(nameof(cards));
            }

            Cards = cards;
        }

        public CardGroup AddCard(List<Card> cards)
        {
            // This changes the caller's list: the existing cards are appended after the given
            // ones, and that same list becomes the new group's storage.
            cards.AddRange(Cards);
            return new CardGroup(cards);
        }

        public IEnumerable<Card> Cards { get; }

        /// <summary>
        /// This is the largest Arena among the cards. Max throws InvalidOperationException on an
        /// empty group.
        /// </summary>
        public int MinArena => Cards.Max(card => card.Arena);

        public override string ToString()
        {
            return Cards.Aggregate(string.Empty, (current, card) => current + $"{card.Name};");
        }

        public static double AverageCost(IEnumerable<Card> cards)
        {
            // Zero-cost cards are left out, so costs 0, 3 and 5 give 4. Average throws if no card
            // has a nonzero cost.
            return cards.Where(card => card.Cost != 0).Average(card => card.Cost);
        }

        public double AverageCost()
        {
            return AverageCost(Cards);
        }

        private bool Equals(CardGroup other)
        {
            return Helpers.ScrambledEquals(Cards, other.Cards);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CardGroup) obj);
        }

        public override int GetHashCode()
        {
            return GetHashCodeOfList(Cards);
        }

        public static bool operator ==(CardGroup left, CardGroup right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CardGroup left, CardGroup right)
        {
            return !Equals(left, right);
        }

        private int GetHashCodeOfList<T>(IEnumerable<T> list)
        {
            List<int> hashes = new List<int>();
            foreach (var item in list)
            {
                hashes.Add(item.GetHashCode());
            }

            hashes.Sort();
            int hashOfList = 0;
            foreach (var hash in hashes)
            {
                // Sorted hashes 2 and 7 give 2*251+7=509. Large values wrap on overflow in the
                // default unchecked context.
                hashOfList *= 251; // prime number
                hashOfList += hash;
            }

            return hashOfList;
        }

        public string Encode()
        {
            // Each id is followed by a semicolon, so ids 1 and 2 give "1;2;".
            return Cards.Aggregate(string.Empty, (current, card) => $"{current}{card.Id};");
        }
    }
}
