/*
 * Unit tests of the model: building a Deck from a card list, the deck id strings, average cost,
 * CardGroup equality, the write-once card id, and the bundled card catalogue with its JSON round
 * trip. The Cards helper builds cards whose cost equals their id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeckSuggester.Model;
using Xunit;

namespace DeckSuggester.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Cost equals id, so card 2 costs 2 and card 4 costs 4.
        /// </summary>
        static List<Card> Cards(params int[] ids) =>
            ids.Select(id => new Card { Id = id, Name = "c" + id, Cost = id }).ToList();

        [Fact]
        public void DeckNeedsEightCardsWithoutRepeats()
        {
            Assert.Equal(8, new Deck(Cards(1, 2, 3, 4, 5, 6, 7, 8)).Cards.Count());
            // Three cards are too few and a repeated 7 is rejected, each with its own message. A
            // two-card group can't become a deck either.
            var tooFew = Assert.Throws<InvalidOperationException>(() => new Deck(Cards(1, 2, 3)));
            Assert.Contains("incomplete", tooFew.Message);
            var repeated = Assert.Throws<InvalidOperationException>(() => new Deck(Cards(1, 2, 3, 4, 5, 6, 7, 7)));
            Assert.Contains("repeated", repeated.Message);
            Assert.Throws<InvalidOperationException>(() => new CardGroup(Cards(1, 2)).ToDeck());
        }

        [Fact]
        public void DeckIdsAreSortedPaddedAndJoined()
        {
            // Ids are sorted and padded to two digits, so 12, 3, 7 gives 03_07_12. A deck's id
            // follows the same rule.
            Assert.Equal("03_07_12", new List<int> { 12, 3, 7 }.ToDeckInfoId());
            Assert.Equal(string.Empty, new List<int>().ToDeckInfoId());
            Assert.Equal("01_02_03_04_05_06_07_08", new Deck(Cards(8, 7, 6, 5, 4, 3, 2, 1)).ToDeckInfo());
        }

        [Fact]
        public void AverageCostLeavesOutZeroCostCards()
        {
            // Costs 2 and 4 average to 3.0 because the zero-cost card 9 is left out. A group whose
            // one card has no cost set throws.
            var cards = Cards(2, 4);
            cards.Add(new Card { Id = 9, Cost = 0 });
            Assert.Equal(3.0, CardGroup.AverageCost(cards));
            Assert.Throws<InvalidOperationException>(() => CardGroup.AverageCost(new[] { new Card { Id = 1 } }));
        }

        [Fact]
        public void GroupsWithTheSameCardsAreEqualInAnyOrder()
        {
            // The same three cards in another order give equal groups with equal hash codes.
            var a = new CardGroup(Cards(1, 2, 3));
            var b = new CardGroup(Cards(3, 1, 2));
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != new CardGroup(Cards(1, 2, 4)));
        }

        [Fact]
        public void CardIdIsWrittenOnce()
        {
            var card = new Card { Id = 5 };
            // Setting Id again throws even with the same value. Equality goes by Id, so a card
            // with another name still equals this one.
            Assert.Throws<InvalidOperationException>(() => card.Id = 5);
            Assert.Equal(new Card { Id = 5, Name = "other" }, card);
        }

        [Fact]
        public void BundledCatalogueRoundTripsThroughJson()
        {
            // The catalogue has at least 20 cards with unique ids, eight-digit game ids and at
            // least one Legendary card. A card passes through ToJson and FromJson unchanged,
            // Target included.
            var cards = ResourceHelpers.GetAllCards().ToList();
            Assert.True(cards.Count >= 20);
            Assert.Equal(cards.Count, cards.Select(c => c.Id).Distinct().Count());
            Assert.All(cards, c => Assert.InRange(c.GameId, 10000000, 99999999));
            Assert.Contains(cards, c => c.Rarity == "Legendary");
            var copy = CardEx.FromJson(cards[1].ToJson());
            Assert.Equal(cards[1], copy);
            Assert.Equal(cards[1].Target, copy.Target);
        }
    }
}
