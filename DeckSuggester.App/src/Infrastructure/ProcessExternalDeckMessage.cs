/*
 * A callback message carrying a deck as a raw string, stored unparsed for the receiver to
 * interpret.
 */
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public sealed class ProcessExternalDeckMessage : CallbackMessage
    {
        public ProcessExternalDeckMessage(string deckData)
        {
            DeckData = deckData;
        }

        public string DeckData { get; }
    }
}
