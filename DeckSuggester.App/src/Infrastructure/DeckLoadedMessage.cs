/*
 * A callback message carrying the cards of a loaded deck; the sequence is stored as given, without
 * copying.
 */
using System.Collections.Generic;
using DeckSuggester.Model;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public sealed class DeckLoadedMessage : CallbackMessage
    {
        public DeckLoadedMessage(IEnumerable<Card> cards)
        {
            this.Cards = cards;
        }

        public IEnumerable<Card> Cards { get; }
    }
}
