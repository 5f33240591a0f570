/*
 * Wraps one card for the deck editor. It holds the card's level, whether it is owned, suggested or
 * deactivated, and move commands that step the level up or down. Changing Level or IsSuggested
 * also raises IsCurrentLevelAndSuggested, since that property is derived from both. Selection
 * toggling, the selection message and the tap command come from SelectableViewModelBase.
 * UpdateCommands refreshes those commands' enabled state.
 */
using DeckSuggester.App.Helpers;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Interfaces;
using DeckSuggester.Model;
using MyToolkit.Command;
using MyToolkit.Messaging;

namespace DeckSuggester.App.ViewModels
{
    public sealed class CardViewModel : SelectableViewModelBase<CardViewModel>
    {
        /// <summary>
        /// A placeholder slot with a null Card. IsEmpty is then true, which disables both move
        /// commands and makes the slot untappable.
        /// </summary>
        public static CardViewModel CreateEmpty() => 
            new CardViewModel(CardsLevel.Current, null);

        public bool IsEmpty => Card == null;

        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }

        private CardsLevel level;
        public CardsLevel Level
        {
            get { return level; }
            set
            {
                Set(ref level, value);
                // IsOwned is raised as well, although it is a stored flag and not derived from
                // Level.
                RaisePropertyChanged(() => IsCurrentLevelAndSuggested);
                RaisePropertyChanged(() => IsOwned);
            }
        }

        private bool isDeactivated;
        public bool IsDeactivated
        {
            get { return isDeactivated; }
            set { Set(ref isDeactivated, value); }
        }

        private bool isOwned;
        public bool IsOwned
        {
            get { return isOwned; }
            set { Set(ref isOwned, value); }
        }

        private bool isSuggested;
        public bool IsSuggested
        {
            get { return isSuggested; }
            set
            {
                Set(ref isSuggested, value);
                RaisePropertyChanged(() => IsCurrentLevelAndSuggested);
            }
        }

        /// <summary>
        /// True only when the card sits at the Current level and is also marked suggested.
        /// </summary>
        public bool IsCurrentLevelAndSuggested => Level == CardsLevel.Current && IsSuggested;

        public Card Card { get; }

        /// <summary>
        /// Uses NotSet as the level. With that level this view model refuses any tap (see
        /// CanExecuteItemTappedCore), so cards built this way act as display-only items.
        /// </summary>
        public CardViewModel(Card card) : this(CardsLevel.NotSet, card)
        {
        }

        public CardViewModel(CardsLevel level, Card card)
        {
            Card = card;
            Level = level;

            MoveUpCommand = new RelayCommand(ExecuteMoveUp, CanExecuteMoveUp);
            MoveDownCommand = new RelayCommand(ExecuteMoveDown, CanExecuteMoveDown);
        }

        protected override void ResetSelectionCore()
        {
            IsDeactivated = false;
        }

        protected override CallbackMessage<CardViewModel> PrepareMessage() =>
            new CardSelectionChangedMessage(this);

        /// <summary>
        /// The base refreshes ItemTapped. This also refreshes both move commands, whose results
        /// depend on Level and IsEmpty.
        /// </summary>
        public override void UpdateCommands()
        {
            base.UpdateCommands();

            MoveUpCommand.RaiseCanExecuteChanged();
            MoveDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Moving down is bounded by Control; this compares enum order, so levels must be
        /// declared Current first and Control last.
        /// </summary>
        private bool CanExecuteMoveDown() => Level < CardsLevel.Control && !IsEmpty;

        /// <summary>
        /// Goes through the Level setter, so the dependent notifications fire. A card moved down
        /// off Current also loses its suggested mark.
        /// </summary>
        private void ExecuteMoveDown()
        {
            Level++;
            IsSuggested = false;
        }

        /// <summary>
        /// Moving up stops at Current. A card already at Current cannot move up.
        /// </summary>
        private bool CanExecuteMoveUp() => Level > CardsLevel.Current && !IsEmpty;

        private void ExecuteMoveUp()
        {
            Level--;
        }

        /// <summary>
        /// The deactivated and empty checks apply to the tapped item, but the level check applies
        /// to this view model's own Level.
        /// </summary>
        protected override bool CanExecuteItemTappedCore(CardViewModel cardViewModel)
        {
            return !cardViewModel.IsDeactivated && !cardViewModel.IsEmpty && Level != CardsLevel.NotSet;
        }
    }
}
