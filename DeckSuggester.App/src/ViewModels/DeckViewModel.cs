/*
 * Presents one deck as a list of card view models with likes, a list index and a power value.
 * Decks come from a card list, or from a stored DeckInfo whose card ids are looked up in
 * CardsRepository. Average elixir cost is delegated to DeckInformationProvider over the current
 * Cards collection. Selection works through SelectableViewModelBase, which sends a
 * DeckSelectionChangedMessage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Interfaces;
using DeckSuggester.App.Helpers;
using DeckSuggester.Model;
using MyToolkit.Messaging;

namespace DeckSuggester.App.ViewModels
{
    public sealed class DeckViewModel : SelectableViewModelBase<DeckViewModel>, IDeckInformationProvider
    {
        public ObservableCollection<CardViewModel> Cards { get; }

        private double power;
        private int index;
        private int likes;       
        
        public int Likes
        {
            get { return likes; }
            set { Set(ref likes, value); }
        }

        /// <summary>
        /// A negative like count hides the text. For example, Likes = 3 gives "3 likes", and Likes
        /// = -1 gives an empty string.
        /// </summary>
        public string DisplayLikes
        {
            get
            {
                if (Likes < 0) return string.Empty;
                return $"{Likes} likes";
            }
        }       

        public int Index
        {
            get { return index; }
            set { Set(ref index, value); }
        }

        public DeckViewModel(IEnumerable<Card> cards)
        {
            // Each card is wrapped with the NotSet level, so individual cards in a deck cannot be
            // tapped.
            Cards = new ObservableCollection<CardViewModel>(cards.Select(card => new CardViewModel(card)));

            RaisePropertyChanged(() => AvgElixirCost);
            RaisePropertyChanged(() => Power);
        }

        internal static DeckViewModel From(DeckInfo deckInfo)
        {
            // Indexes the full card catalogue by Id. An id in the deck that the catalogue lacks
            // throws a KeyNotFoundException, and a repeated catalogue Id makes ToDictionary throw.
            var allCards = CardsRepository.Cards.ToDictionary(card => card.Id);
            return new DeckViewModel(deckInfo.Cards.Select(id => allCards[id]));
        }

        protected override CallbackMessage<DeckViewModel> PrepareMessage() => new DeckSelectionChangedMessage(this);

        public double Power
        {
            get { return power; }
            internal set { Set(ref power, value); }
        }

        /// <summary>
        /// Computed on each read from Cards.
        /// </summary>
        public string AvgElixirCost => DeckInformationProvider.GetAverageElixirCost(Cards);
    }
}
