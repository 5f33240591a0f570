/*
 * Two callback messages that carry a set of card view models and return a MessageResult through
 * their callback. The shared base stores the cards as given. The subclasses differ only in type,
 * so receivers tell them apart by type, and the removal message is marked Obsolete.
 */
using System.Collections.Generic;
using MyToolkit.Messaging;

namespace DeckSuggester.App.Infrastructure
{
    public abstract class FavoriteMessageBase : CallbackMessage<MessageResult>
    {
        protected FavoriteMessageBase(IEnumerable<DeckSuggester.App.ViewModels.CardViewModel> cards)
        {
            Cards = cards;
        }

        public IEnumerable<DeckSuggester.App.ViewModels.CardViewModel> Cards { get; private set; }
    }

    public class DeckSavedAsFavoriteMessage : FavoriteMessageBase
    {
        public DeckSavedAsFavoriteMessage(IEnumerable<DeckSuggester.App.ViewModels.CardViewModel> cards)
            : base(cards)
        {
        }
    }

    [System.ObsoleteAttribute]
    public class DeckRemovedFromFavoritesMessage : FavoriteMessageBase
    {
        public DeckRemovedFromFavoritesMessage(IEnumerable<DeckSuggester.App.ViewModels.CardViewModel> cards)
            : base(cards)
        {
        }
    }
}
