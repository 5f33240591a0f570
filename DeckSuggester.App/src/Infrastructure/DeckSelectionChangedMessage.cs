/*
 * Carries the deck view model whose selection changed, and exposes its Id through ISelectable,
 * falling back to Guid.Empty when the view model is null.
 */
using System;
using DeckSuggester.App.Helpers;
using DeckSuggester.App.ViewModels;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public class DeckSelectionChangedMessage : CallbackMessage<DeckViewModel>, ISelectable
    {
        public DeckViewModel DeckViewModel { get; private set; }
        public Guid Id => DeckViewModel?.Id ?? Guid.Empty;

        public DeckSelectionChangedMessage(DeckViewModel deckViewModel)
        {
            DeckViewModel = deckViewModel;
        }
    }
}
