/*
 * A callback message listing the string Ids, as DeckInfo uses them, of the decks that were
 * deleted; the sequence is stored as passed.
 */
using System.Collections.Generic;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public class DecksDeletedMessage : CallbackMessage
    {
        public DecksDeletedMessage(IEnumerable<string> deletedDecksIds)
        {
            this.DeletedDecksIds = deletedDecksIds;
        }
        public IEnumerable<string> DeletedDecksIds { get; private set; }
    }
}
