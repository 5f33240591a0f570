/*
 * Carries the card view model whose selection changed, and exposes its Id through ISelectable,
 * falling back to Guid.Empty when the view model is null.
 */
using System;
using DeckSuggester.App.Helpers;
using DeckSuggester.App.ViewModels;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public class CardSelectionChangedMessage : CallbackMessage<CardViewModel>, ISelectable
    {
        public CardViewModel CardViewModel { get; private set; }
        public Guid Id => CardViewModel?.Id ?? Guid.Empty;

        public CardSelectionChangedMessage(CardViewModel cardViewModel)
        {
            CardViewModel = cardViewModel;
        }
    }
}
