/*
 * Deck is a CardGroup that must hold exactly DeckSize cards with no two sharing an Id, and its
 * constructor throws otherwise. DeckEx converts a group to a deck and a deck to a deck-info
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeckSuggester.Model
{
    public class Deck : CardGroup
    {
        public static int DeckSize = 8;

        public Deck(List<Card> cards) : base(cards)
        {
            if (!IsFullDeck())
                throw new InvalidOperationException("The deck is incomplete.");

            // Distinct relies on Card.Equals and GetHashCode, so duplicates are detected by Id.
            if (cards.Distinct().Count() != cards.Count)
                throw new InvalidOperationException("The deck has repeated cards.");
        }
        
        public bool IsFullDeck()
        {
            return Cards.Count() == DeckSize;
        }
    }

    public static class DeckEx
    {
        public static Deck ToDeck(this CardGroup group)
        {
            if (group.Cards.Count() != Deck.DeckSize)
                throw new InvalidOperationException("The deck is incomplete.");
            else
                return new Deck(group.Cards.ToList());
        }

        public static string ToDeckInfo(this Deck deck)
        {
            // ToDeckInfoId sorts the ids, so card order does not change the result.
            return deck.Cards.Select(c => c.Id).ToList().ToDeckInfoId();
        }
    }
}
