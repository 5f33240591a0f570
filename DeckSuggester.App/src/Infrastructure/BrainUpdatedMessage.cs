/*
 * An empty callback message; its type alone is the signal receivers act on.
 */
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public class BrainUpdatedMessage : CallbackMessage
    {
    }
}
