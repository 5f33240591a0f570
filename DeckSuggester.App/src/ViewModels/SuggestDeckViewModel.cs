/*
 * Presents the card-deck screen, keeping every card as a CardViewModel in AllCards and sorting it
 * by CardsLevel into three filtered views: Current (the deck), AllowedCards and ForbiddenCards.
 * Selections, the left/right buttons and messenger events move cards between levels, then UpdateUI
 * refreshes the views and raises property changes. Those views track nothing on their own, so
 * every level change must end in RefreshCardsCollections (usually via UpdateUI). Suggestions come
 * from DeckInformationProvider in pages of five, buffered in cardsQueue. Changed levels are saved
 * to AppSettings under "MyCards". Initialize must run after construction, because it creates the
 * selection handler that several commands need.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeckSuggester.App.Helpers;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Interfaces;
using DeckSuggester.App.Services;
using DeckSuggester.Model;
using MyToolkit.Collections;
using MyToolkit.Command;
using MyToolkit.Messaging;
using MyToolkit.Model;
using Version.Plugin;
using Xamarin.Forms;
using Extensions = DeckSuggester.App.Helpers.Extensions;

namespace DeckSuggester.App.ViewModels
{
    public class SuggestDeckViewModel : ObservableObject, IDeckInformationProvider
    {
        /// <summary>
        /// Builds commands, card models and views, then subscribes to messages; Initialize is still
        /// required before selection or suggestion can work.
        /// </summary>
        public SuggestDeckViewModel()
        {
            GetDeckCommand = new RelayCommand(ExecuteGetDeck, CanExecuteGetDeck);
            AddToFavoriteCommand = new RelayCommand(ExecuteAddToFavorite, CanExecuteAddToFavorite);
            ToggleIsGoodOrBadDeckCommand = new RelayCommand<string>(ExecuteToggleIsGoodOrBadDeck, CanExecuteToggleIsGoodOrBadDeck);
            ShareDeckCommand = new RelayCommand(ExecuteShareDeck, CanExecuteShareDeck);

            LeftButtonCommand = new RelayCommand(ExecuteLeftButtonCommand, CanExecuteLeftButtonCommand);
            RightButtonCommand = new RelayCommand(ExecuteRightButtonCommand, CanExecuteRightButtonCommand);
            ClearSelectionCommand = new RelayCommand(ExecuteCancelSelection);

            // Built-in levels are assigned first and saved levels are applied over them, so the
            // saved choices win for every card stored under "MyCards".
            LoadCards();
            LoadMyCards();

            // Appends Deck.DeckSize empty placeholders after the real cards; LoadMyCards skips
            // empty models, so the placeholders are never overwritten by saved levels.
            for (int i = 1; i <= Deck.DeckSize; i++)
                AllCards.Add(CardViewModel.CreateEmpty());

            // The ordering key starts with 0 for real cards and 1 for empty ones, so any
            // placeholders in this view sort last and are the first cut by Limit once the deck
            // fills.
            CurrentCards = new ObservableCollectionView<CardViewModel>(AllCards)
            {
                Filter = model => model.Level == CardsLevel.Current,
                Order = GetCurrentCardOrderingKey,
                TrackItemChanges = false,
                IsTracking = false,
                Limit = Deck.DeckSize
            };

            MyCards = new ObservableCollectionView<CardViewModel>(AllCards)
            {
                Filter = model => model.Level == CardsLevel.AllowedCards,
                Order = model => GetOrderingKey(model.Card.Arena.ToString("D2"), model.Card.Name),
                TrackItemChanges = false,
                IsTracking = false
            };

            AvailableCards = new ObservableCollectionView<CardViewModel>(AllCards)
            {
                Filter = model => model.Level == CardsLevel.ForbiddenCards,
                Order = model => GetOrderingKey(model.Card.Arena.ToString("D2"), model.Card.Name),
                TrackItemChanges = false,
                IsTracking = false
            };

            // The views are created with IsTracking off, so they stay empty until this explicit
            // refresh.
            RefreshCardsCollections();

            Messenger.Default.Register<DeckLoadedMessage>(OnDeckLoadedMessage);
            Messenger.Default.Register<DecksDeletedMessage>(OnDecksDeletedMessage);
            Messenger.Default.Register<ProcessExternalDeckMessage>(OnProcessExternalDeckMessage);
            // Reports how long the app took from its recorded start time until the ready message,
            // tagged with the app version.
            Messenger.Default.Register<AppReadyMessage>(msg =>
            {
                AnalyticsService.Current.TrackTiming(DateTime.Now - MyApp.AppStartTime, "App started", string.Format("v{0}", CrossVersion.Current.Version));
            });
        }

        /// <summary>
        /// Until this runs, selectionHandler is null, so CanExecuteGetDeck returns false; a deck
        /// that is already full gets its server ratings loaded here.
        /// </summary>
        public async void Initialize()
        {
            selectionHandler = new SelectionHandler<CardViewModel, CardSelectionChangedMessage>(null, AllCards, false);
            selectionHandler.SelectionStatusChanged += OnSelectionStatusChanged;
            selectionHandler.SelectionCancelled += OnSelectionCancelled;

            if (IsDeckComplete)
                await GetCurrentDeckInfo(CurrentCards.Select(vm => vm.Card));

            UpdateCommands();
        }

        #region Events

        private void OnSelectionCancelled(object sender, EventArgs eventArgs)
        {
            ExecuteCancelSelection();
        }

        /// <summary>
        /// Reacts only when selection changes between nothing and something. On that change, cards
        /// on other levels are deactivated and the button captions follow the clicked card's level,
        /// so a selection stays within one level. Commands and toolbar visibility are re-evaluated
        /// on every change.
        /// </summary>
        private void OnSelectionStatusChanged(object sender, SelectionStatusChangedEventArgs<CardSelectionChangedMessage> args)
        {
            bool selected = AllCards.Any(model => model.IsSelected);

            if (SomethingSelected != selected)
            {
                SomethingSelected = selected;

                var selectedCardLevel = args.Message.CardViewModel.Level;
                AllCards.Where(c => c.Level != selectedCardLevel).ForEach(c => c.IsDeactivated = true);

                ApplyButtonNames(forLevel: selectedCardLevel);
                UpdateUI();
            }

            UpdateCommands();

            RaisePropertyChanged("IsCustomToolbarVisible");

            RaisePropertyChanged("IsLeftButtonVisible");
            RaisePropertyChanged("IsRightButtonVisible");
        }

        /// <summary>
        /// Replaces the deck with the loaded cards: current cards are moved down first, then the
        /// message's cards become Current and are marked as fixed, not suggested.
        /// </summary>
        private async void OnDeckLoadedMessage(DeckLoadedMessage msg)
        {
            using (TrackingSuppressor.SuppressTrackingFor(CurrentCards))
            {
                CurrentCards.ForEach(c => c.MoveDownCommand.TryExecute());
                AllCards.Where(c => msg.Cards.Contains(c.Card))
                    .ForEach(x =>
                    {
                        x.Level = CardsLevel.Current;
                        x.IsSuggested = false;
                    });
            }

            await GetCurrentDeckInfo(msg.Cards);
        }

        /// <summary>
        /// Only one result is requested, and it is used for the rating figures of the deck now
        /// shown; a deck that the server doesn't know shows no ratings.
        /// </summary>
        private async Task GetCurrentDeckInfo(IEnumerable<Card> cards)
        {
            // Skip 0, take 1; with no result the null-conditional chain leaves Likes, DontLikes
            // and Power at 0.
            var cardContract = (await DeckInformationProvider.GetInfo(cards, null, 0, 1)).FirstOrDefault();

            Likes = cardContract?.Likes ?? 0;
            DontLikes = cardContract?.DontLikes ?? 0;
            Power = cardContract?.Power ?? 0;

            UpdateUI();
        }

        private void OnDecksDeletedMessage(DecksDeletedMessage msg)
        {
            UpdateUI();
        }

        #endregion

        #region LeftButtonCommand

        /// <summary>
        /// Keep applies only to the Current level and Use never does, so at most one of the two
        /// runs for a given selection.
        /// </summary>
        private async void ExecuteLeftButtonCommand()
        {
            if (CanExecuteKeepCards())
                ExecuteKeepCards();

            if (CanExecuteUseCards())
                await ExecuteUseCards();
        }

        private bool CanExecuteLeftButtonCommand()
        {
            return CanExecuteKeepCards() || CanExecuteUseCards();
        }

        #endregion

        #region RightButtonCommand

        private async void ExecuteRightButtonCommand()
        {
            await ExecuteDontUseCards();
        }

        private bool CanExecuteRightButtonCommand()
        {
            return CanExecuteDontUseCards();
        }

        #endregion

        #region AddToFavoriteCommand

        private bool CanExecuteAddToFavorite()
        {
            return IsSavingDeckPossible &&
                   !IsCurrentDeckFavorite;
        }

        /// <summary>
        /// The guard is repeated because the command can be invoked without the binding checking
        /// CanExecute first.
        /// </summary>
        private async void ExecuteAddToFavorite()
        {
            if (!CanExecuteAddToFavorite()) 
                return;

            var result = await Messenger.Default.SendAsync<MessageResult>(new DeckSavedAsFavoriteMessage(CurrentCards));

            // The UI is refreshed only when the favorite handler answers Ok, so
            // IsCurrentDeckFavorite and AddToFavorite are re-read after a successful save.
            if (result.Result == MessageResult.Ok)
                UpdateUI();
        }

        #endregion

        #region ToggleIsGoodOrBadDeckCommand

        /// <summary>
        /// The parameter is parsed by Boolean.Parse, so it must be "True" or "False" (in any case);
        /// anything else throws and is only reported to analytics.
        /// </summary>
        private void ExecuteToggleIsGoodOrBadDeck(string good)
        {
            try
            {
                // CurrentCardsAsDeckInfoId throws while the deck is incomplete; the catch below
                // absorbs that and the finally still refreshes the rating bindings.
                DeckInfo deckInfo = DecksRepository.Instance.GetOrCreate(CurrentCardsAsDeckInfoId);
                if (Boolean.Parse(good))
                {
                    // Pressing Good twice clears the rating; Likes is incremented only when the
                    // rating turns Good, and is not decremented when it is cleared.
                    deckInfo.UserRating = deckInfo.UserRating == UserRating.Good ? UserRating.None : UserRating.Good;
                    if (deckInfo.UserRating == UserRating.Good)
                        Likes++;
                }
                else
                {
                    deckInfo.UserRating = deckInfo.UserRating == UserRating.Bad ? UserRating.None : UserRating.Bad;
                    if (deckInfo.UserRating == UserRating.Bad)
                        DontLikes++;
                }


                DecksRepository.Instance.CreateOrUpdate(deckInfo);
                TrackDeckRating(deckInfo);
            }
            catch (Exception e)
            {
                AnalyticsService.Current.TrackException(e.Message);
            }
            finally
            {
                UpdateCommands();
                RaisePropertyChanged("IsGoodDeckActive");
                RaisePropertyChanged("IsBadDeckActive");
                RaisePropertyChanged("Likes");
                RaisePropertyChanged("DontLikes");
            }
        }

        private bool CanExecuteToggleIsGoodOrBadDeck(string value)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Sharing needs all Deck.DeckSize slots filled with real cards.
        /// </summary>
        private bool CanExecuteShareDeck()
        {
            return IsSavingDeckPossible;
        }

        private async void ExecuteShareDeck()
        {
            await ShareDeckService.Share(CurrentCards);
        }

        #region LeftButton

        /// <summary>
        /// Keep needs a Current-level selection that holds at least one suggested card, since
        /// keeping means turning suggestions into fixed cards.
        /// </summary>
        private bool CanExecuteKeepCards()
        {
            if (!SomethingSelected)
                return false;

            return SelectedLevel.HasValue && SelectedLevel.Value == CardsLevel.Current && CurrentCards.Any(model => model.IsSelected && model.IsSuggested);
        }

        private void ExecuteKeepCards()
        {
            try
            {
                using (TrackingSuppressor.SuppressTrackingFor(CurrentCards))
                {
                    // Clearing IsSuggested is what keeps a card: ExecuteGetDeck replaces suggested
                    // cards and sends the others to the server as fixed.
                    selectionHandler.SelectedItems.ForEach(c => c.IsSuggested = false);
                }
            }
            finally
            {
                ExecuteCancelSelection();
            }

            // Queued suggestions were fetched for the previous set of fixed cards, so they are
            // dropped and paging restarts from the first deck.
            ClearCardsQueue();
        }

        #endregion

        #region RightButtonCommand

        /// <summary>
        /// Resets suggestion paging and the displayed ratings along with the queue, so the next
        /// GetDeck fetches from skip 0.
        /// </summary>
        private void ClearCardsQueue()
        {
            lock (cardsQueueLocker)
            {
                cardsQueue = new ConcurrentQueue<CardContract>();
            }

            decksToSkip = 0;

            Likes = 0;
            DontLikes = 0;
            Power = 0;
        }

        private void ExecuteCancelSelection()
        {
            AllCards.ForEach(c => c.ResetSelection());
            UpdateUI();
        }

        /// <summary>
        /// Moves each selected card one CardsLevel value up, then clears the selection and queued
        /// suggestions and saves the new levels.
        /// </summary>
        private async Task ExecuteDontUseCards()
        {
            var selectedCardLevel = selectionHandler.SelectedItems.FirstOrDefault()?.Level;
            if (selectedCardLevel != null)
                foreach (var selectedCard in selectionHandler.SelectedItems)
                {
                    selectedCard.Level = selectedCard.Level + 1;
                    selectedCard.IsSuggested = false;
                }
            
            ExecuteCancelSelection();

            ClearCardsQueue();

            await SaveMyCards();
        }

        /// <summary>
        /// Example: 6 non-empty current cards with 2 selected gives 6 - 2 = 4, which is at least 0,
        /// so Remove is offered. AllowedCards can always move up, ForbiddenCards and NotSet never
        /// can, and any other value throws.
        /// </summary>
        private bool CanExecuteDontUseCards()
        {
            if (!SomethingSelected || !SelectedLevel.HasValue)
                return false;

            switch (SelectedLevel.Value)
            {
                case CardsLevel.Current:
                    return CurrentNonEmptyCardsCount - selectionHandler.SelectedItems.Count >= 0;
                case CardsLevel.AllowedCards:
                    return true;
                case CardsLevel.ForbiddenCards:
                    return false;
                case CardsLevel.NotSet:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region LeftButton

        /// <summary>
        /// Mirrors ExecuteDontUseCards, moving each selected card one CardsLevel value down;
        /// IsSuggested is left unchanged here.
        /// </summary>
        private async Task ExecuteUseCards()
        {
            var selectedCardLevel = selectionHandler.SelectedItems.FirstOrDefault()?.Level;
            if (selectedCardLevel != null)
                foreach (var selectedCard in selectionHandler.SelectedItems)
                {
                    selectedCard.Level = selectedCard.Level - 1;
                }

            ExecuteCancelSelection();

            ClearCardsQueue();

            await SaveMyCards();
        }

        private bool CanExecuteUseCards()
        {
            if (!SomethingSelected || !SelectedLevel.HasValue)
                return false;

            switch (SelectedLevel.Value)
            {
                case CardsLevel.Current:
                    return false;
                case CardsLevel.AllowedCards:
                    // Adding allowed cards must not overflow the deck: with 6 non-empty current
                    // cards and 2 selected, 8 must be at most Deck.DeckSize.
                    return CurrentNonEmptyCardsCount + selectionHandler.SelectedItems.Count <= Deck.DeckSize;
                case CardsLevel.ForbiddenCards:
                    return true;
                case CardsLevel.NotSet:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region GetDeckCommand

        private bool CanExecuteGetDeck()
        {
            if (CurrentCards.Count(c => !c.IsEmpty) >= 0)
            {
                // Suggestions are blocked while a selection is open, and before Initialize has
                // created the handler.
                if (selectionHandler != null && !selectionHandler.SelectedItems.Any())
                    return true;
            }

            return false;
        }

        private async void ExecuteGetDeck()
        {
            // The counter rises even when the call returns early because Loading is set, so on
            // Android every 25th press shows an interstitial.
            numberOfSuggestions++;

            if (deviceSupportAdMob && (numberOfSuggestions % 25 == 0))
                DependencyService.Get<IAdmobInterstitial>().Show();

            if (Loading)
                return;

            Loading = true;

            using (TrackingSuppressor.SuppressTrackingFor(CurrentCards))
            {
                // A full deck with no suggested cards is cleared completely so a new deck is
                // suggested from scratch; otherwise only the previously suggested cards go back to
                // AllowedCards and the fixed ones stay.
                if (CurrentCards.Count(c => !c.IsEmpty && !c.IsSuggested) == Deck.DeckSize)
                    CurrentCards.ForEach(c =>
                    {
                        c.Level = CardsLevel.AllowedCards;
                        c.IsSuggested = false;
                    });
                else
                    AllCards.Where(c => c.IsSuggested)
                        .ForEach(c =>
                        {
                            c.Level = CardsLevel.AllowedCards;
                            c.IsSuggested = false;
                        });
            }

            // Refreshing here lets fixedCards below be read from the updated Current view.
            RefreshCardsCollections();

            var fixedCards = CurrentCards.Where(c => !c.IsEmpty && !c.IsSuggested).Select(c => c.Card).ToList();

            // The buffer is refilled when one or no suggestions remain, passing the fixed cards
            // and the ForbiddenCards-level cards. Five decks are requested after skipping
            // decksToSkip, so successive refills ask for 0–4, then 5–9, and so on until
            // ClearCardsQueue resets the count.
            if (cardsQueue.Count <= 1)
            {
                foreach (var cardContract in await DeckInformationProvider.GetInfo(fixedCards, AvailableCards.Select(x => x.Card), decksToSkip, 5))
                {
                    cardsQueue.Enqueue(cardContract);
                }

                decksToSkip += 5;
            }

            CardContract suggestion;
            if (cardsQueue.TryDequeue(out suggestion))
            {
                // The suggested deck is rebuilt from repository cards whose Id is listed in the
                // contract; ids with no matching card are dropped.
                var suggestedDeck = new Deck(DeckSuggester.App.Infrastructure.CardsRepository.Cards.Where(c => suggestion.CardsIds.Contains(c.Id)).ToList());

                Likes = suggestion.Likes;
                DontLikes = suggestion.DontLikes;
                Power = suggestion.Power;

                // Only cards not already fixed are newly marked Current and suggested, so the
                // fixed cards keep IsSuggested false.
                var newCards = suggestedDeck.Cards.Except(fixedCards);

                Device.BeginInvokeOnMainThread(() =>
                {
                    using (TrackingSuppressor.SuppressTrackingFor(CurrentCards))
                    {
                        AllCards.Where(c => newCards.Contains(c.Card))
                            .ForEach(c =>
                            {
                                c.Level = CardsLevel.Current;
                                c.IsSuggested = true;
                            });
                    }

                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Oops", "Dr. Decks could not find more decks with the selected cards", "OK"); 
                });

            }

            // Queued after the marking above, so the refresh sees the new levels; Loading is
            // cleared here, on the main thread, on both the found and not-found paths.
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateUI();
                Loading = false;
            });
        }

        #endregion

        #region Properties

        public string AvgElixirCost
        {
            // Derived from the cards in the Current view each time it is read.
            get { return Helpers.DeckInformationProvider.GetAverageElixirCost(CurrentCards); }
        }

        public double Power
        {
            get { return power; }
            private set { Set(ref power, value); }
        }

        public bool Loading
        {
            get { return loading; }
            set { Set(ref loading, value); }
        }

        public int Likes
        {
            get { return likes; }
            private set { Set(ref likes, value); }
        }

        public int DontLikes
        {
            get { return dontLikes; }
            private set { Set(ref dontLikes, value); }
        }

        #endregion

        #region Collections

        private void LoadCards()
        {
            foreach (var c in DeckSuggester.App.Infrastructure.CardsRepository.Cards)
            {
                // Every card starts as AllowedCards unless it is Legendary or from an arena above
                // 5; LoadMyCards can then override this.
                CardsLevel selectedLevel = CardsLevel.AllowedCards;

                if (c.Rarity == "Legendary" || c.Arena > 5)
                    selectedLevel = CardsLevel.ForbiddenCards;

                AllCards.Add(new CardViewModel(selectedLevel, c));
            }
        }

        /// <summary>
        /// Skips null parts and joins the rest with underscores, e.g. ("03", "Knight") gives
        /// "03_Knight"; arenas are formatted as two digits so string order matches numeric order up
        /// to 99.
        /// </summary>
        private string GetOrderingKey(params object[] elements)
        {
            return string.Join("_", elements.Where(e => e != null).Select(x => x.ToString()).ToArray());
        }

        /// <summary>
        /// Tracking is switched on only for the refresh and off again, so the views re-filter and
        /// re-sort solely at these points and not on every single level change.
        /// </summary>
        private void RefreshCardsCollections()
        {
            CurrentCards.IsTracking = MyCards.IsTracking = AvailableCards.IsTracking = true;

            CurrentCards.Refresh();
            MyCards.Refresh();
            AvailableCards.Refresh();

            CurrentCards.IsTracking = MyCards.IsTracking = AvailableCards.IsTracking = false;

            UpdateCommands();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Recomputes SomethingSelected from the models themselves before refreshing, then raises
        /// every property so all derived flags are re-read.
        /// </summary>
        private void UpdateUI()
        {
            SomethingSelected = AllCards.Any(model => model.IsSelected);
            UpdateCommands();

            RefreshCardsCollections();
            RaiseAllPropertiesChanged();
        }

        private void UpdateCommands()
        {
            LeftButtonCommand.RaiseCanExecuteChanged();
            RightButtonCommand.RaiseCanExecuteChanged();
            ToggleIsGoodOrBadDeckCommand.RaiseCanExecuteChanged();
            GetDeckCommand.RaiseCanExecuteChanged();
            AddToFavoriteCommand.RaiseCanExecuteChanged();
            ShareDeckCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Persists an (id, level) pair for every real card on a background task; LoadMyCards reads
        /// the same "MyCards" key.
        /// </summary>
        private async Task SaveMyCards()
        {
            await Task.Factory.StartNew(() =>
                                        {
                                            var otherCards = AllCards.Where(c => !c.IsEmpty)
                                                                     .Select(cardVm => new KeyValuePair<int, CardsLevel>(cardVm.Card.Id,
                                                                                                                      cardVm.Level));

                                            AppSettings.Set("MyCards", otherCards);
                                        });
        }

        private void LoadMyCards()
        {
            var cards = AppSettings.Get<IEnumerable<KeyValuePair<int, CardsLevel>>>("MyCards", null);

            if (cards != null)
            {
                foreach (var card in cards)
                {
                    // SingleOrDefault throws if two real cards share an Id; saved ids with no
                    // matching card are skipped.
                    var cardModel = AllCards.Where(x => !x.IsEmpty).SingleOrDefault(model => model.Card.Id.Equals(card.Key));

                    if (cardModel != null)
                        cardModel.Level = card.Value;
                }
            }
        }

        private void OnProcessExternalDeckMessage(ProcessExternalDeckMessage message)
        {
            LoadInitialDeckIfRequired(message?.DeckData);
        }

        /// <summary>
        /// Uses the given data, or else the deck id from startup options, and does nothing when
        /// both are blank.
        /// </summary>
        public void LoadInitialDeckIfRequired(string deckData = null)
        {
            var startupService = DependencyService.Get<IStartupOptions>();
            deckData = deckData ?? startupService?.DeckId;

            if (!String.IsNullOrWhiteSpace(deckData))
            {
                try
                {
                    AnalyticsService.Current.TrackEvent("Suggester", "LoadFromLink");

                    // Each run of eight digits, optionally followed by a semicolon, is one game
                    // id, e.g. "12345678;87654321" yields two; ids that the repository does not
                    // know are ignored.
                    var matches = Regex.Matches(deckData, @"(\d{8});?", RegexOptions.Singleline);
                    var cardIds = new List<int>();

                    foreach (Match match in matches)
                    {
                        var card = CardsRepository.GetByGameId(Int32.Parse(match.Groups[1].Value));
                        if (card != null)
                            cardIds.Add(card.Id);
                    }

                    using (TrackingSuppressor.SuppressTrackingFor(CurrentCards))
                    {
                        // The current cards are moved down before the linked cards are marked
                        // Current, so the link replaces the deck.
                        AllCards.Where(c => c.Level == CardsLevel.Current && !c.IsEmpty).ForEach(c => c.MoveDownCommand.TryExecute());

                        // Empty placeholders have no Card, so -1 is used for them and never
                        // matches a card id.
                        AllCards.Where(c => cardIds.Contains(c.Card?.Id ?? -1))
                    .ForEach(x =>
                    {
                        x.Level = CardsLevel.Current;
                        x.IsSuggested = false;
                    });
                    }

                    // Any failure while parsing or applying the link is swallowed; the finally
                    // clears the stored startup id either way, so a link is applied at most once.
                    UpdateUI();
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    startupService.DeckId = null;
                }
            }
        }

        /// <summary>
        /// Any rating other than Bad, including None after a toggle-off, is reported as action 1
        /// with label "Good"; Bad sends -1. The deck id's underscores become commas for the
        /// request.
        /// </summary>
        private void TrackDeckRating(DeckInfo deck)
        {
            var action = (deck.UserRating == UserRating.Bad) ? -1 : 1;
            var eventLabel = (deck.UserRating == UserRating.Bad) ? "Bad" : "Good";

            var data = new Dictionary<string, string>();
            data.Add("deckCards", deck.Id.Replace("_", ","));
            data.Add("action", action.ToString());
            string queryString = RequestsHelper.PrepareQueryString(data);

            AnalyticsService.Current.TrackEvent("UserRatedDeck", eventLabel, deck.Id, action);
            RequestsHelper.SendRequestAsync(HttpMethodType.Get, "favorites", queryString);
        }

        #endregion

        #region Nested

        /// <summary>
        /// NotSet matches no case, so the captions keep their previous values.
        /// </summary>
        private void ApplyButtonNames(CardsLevel forLevel)
        {
            switch (forLevel)
            {
                case CardsLevel.AllowedCards:
                    LeftButtonText = "Add";
                    RightButtonText = "Don't use";
                    break;
                case CardsLevel.Current:
                    LeftButtonText = "Keep";
                    RightButtonText = "Remove";
                    break;
                case CardsLevel.ForbiddenCards:
                    LeftButtonText = "Use";
                    RightButtonText = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Keys sort real cards before placeholders, then fixed before suggested, then by arena and
        /// name; e.g. a fixed arena-3 card gives "0_0_03_Knight" and a placeholder gives
        /// "1_0_99_XXX".
        /// </summary>
        private object GetCurrentCardOrderingKey(CardViewModel model)
        {
            return GetOrderingKey(Convert.ToUInt16(model.IsEmpty),
                                  Convert.ToUInt16(model.IsSuggested),
                                  model.Card?.Arena.ToString("D2") ?? "99",
                                  model.Card?.Name ?? "XXX");
        }

        #endregion

        /// <summary>
        /// Setting it re-evaluates the floating toolbar, which depends on how far the page is
        /// scrolled.
        /// </summary>
        public double ScrollY
        {
            get { return scrollY; }
            set
            {
                scrollY = value;
                RaisePropertyChanged("IsCustomToolbarVisible");
            }
        }

        public double ButtonY { get; set; }

        public double ButtonHeight { get; set; }

        /// <summary>
        /// Throws while any Current slot is empty; callers check IsDeckComplete first or catch the
        /// exception.
        /// </summary>
        public IEnumerable<int> CurrentCardsAsDeckInfoId
        {
            get
            {
                if (!IsDeckComplete)
                    throw new InvalidOperationException("Deck is not complete");

                return CurrentCards.Select(model => model.Card.Id);
            }
        }

        #region Translucent delete button

        /// <summary>
        /// Shown when a button is visible, the button position has been measured (ButtonY &gt; 0)
        /// and the page is scrolled past its bottom: ButtonY 400 and ButtonHeight 50 need ScrollY
        /// above 450.
        /// </summary>
        public bool IsCustomToolbarVisible
        {
            get { return IsLeftOrRightButtonVisible && ButtonY > 0 && ScrollY > (ButtonY + ButtonHeight); }
        }

        #endregion

        #region ClearSelectionCommand

        public RelayCommand ClearSelectionCommand { get; }
        private bool isSomethingSelected;

        public bool SomethingSelected
        {
            get { return isSomethingSelected; }
            private set { Set(ref isSomethingSelected, value); }
        }

        /// <summary>
        /// Reads the handler without a null check, so it is only used after SomethingSelected has
        /// been checked, which needs Initialize.
        /// </summary>
        private CardsLevel? SelectedLevel { get { return selectionHandler.SelectedItems.FirstOrDefault()?.Level; } }

        private SelectionHandler<CardViewModel, CardSelectionChangedMessage> selectionHandler;
        private bool loading;
        private double scrollY;
        private string leftButtonText;
        private string rightButtonText;

        private int numberOfSuggestions;
        private int dontLikes;
        private int likes;
        private double power;
        /// <summary>
        /// Number of server decks already fetched for the current fixed cards; it grows by 5 per
        /// refill and goes back to 0 in ClearCardsQueue.
        /// </summary>
        private int decksToSkip;

        #endregion

        #region LeftButton

        public RelayCommand LeftButtonCommand { get; }

        public string LeftButtonText
        {
            get { return leftButtonText; }
            private set { Set(ref leftButtonText, value); }
        }

        public RelayCommand RightButtonCommand { get; }

        public string RightButtonText
        {
            get { return rightButtonText; }
            private set { Set(ref rightButtonText, value); }
        }

        /// <summary>
        /// Both button flags reuse the command checks, so a button shows only while a selection
        /// exists and its command can run.
        /// </summary>
        public bool IsLeftButtonVisible
        {
            get { return SomethingSelected && CanExecuteLeftButtonCommand(); }
        }

        public bool IsRightButtonVisible
        {
            get { return SomethingSelected && CanExecuteRightButtonCommand(); }
        }

        public bool IsLeftOrRightButtonVisible
        {
            get { return IsLeftButtonVisible || IsRightButtonVisible; }
        }

        #endregion
        #region AddToFavoriteCommand

        public RelayCommand AddToFavoriteCommand { get; }
        /// <summary>
        /// Returns false for an incomplete deck, so CurrentCardsAsDeckInfoId is never read in the
        /// throwing state.
        /// </summary>
        public bool IsCurrentDeckFavorite
        {
            get
            {
                if (!IsDeckComplete)
                    return false;

                var deckInfo = DecksRepository.Instance.GetOrCreate(CurrentCardsAsDeckInfoId);
                return deckInfo != null && deckInfo.IsFavorite;
            }
        }

        #endregion

        #region ToggleIsGoodOrBadDeckCommand

        public RelayCommand<string> ToggleIsGoodOrBadDeckCommand { get; }

        public bool IsGoodDeckActive
        {
            get
            {
                if (!IsDeckComplete)
                    return false;

                var deckInfo = DecksRepository.Instance.GetOrCreate(CurrentCardsAsDeckInfoId);
                return deckInfo != null && deckInfo.UserRating == UserRating.Good;
            }
        }

        public bool IsBadDeckActive
        {
            get
            {
                if (!IsDeckComplete)
                    return false;

                var deckInfo = DecksRepository.Instance.GetOrCreate(CurrentCardsAsDeckInfoId);
                return deckInfo != null && deckInfo.UserRating == UserRating.Bad;

            }
        }

        #endregion

        public RelayCommand ShareDeckCommand { get; }

        #region GetDeckCommand

        public RelayCommand GetDeckCommand { get; }

        #endregion

        /// <summary>
        /// Buffer of suggested decks still to be shown; ExecuteGetDeck refills and dequeues it, and
        /// ClearCardsQueue replaces it under cardsQueueLocker.
        /// </summary>
        private ConcurrentQueue<CardContract> cardsQueue = new ConcurrentQueue<CardContract>();
        private readonly object cardsQueueLocker = new object();
        /// <summary>
        /// Interstitial ads in ExecuteGetDeck are shown only on Android.
        /// </summary>
        private readonly bool deviceSupportAdMob = Device.RuntimePlatform == Device.Android;

        #region Collections

        public ObservableCollectionView<CardViewModel> CurrentCards { get; private set; }

        public ObservableCollectionView<CardViewModel> MyCards { get; private set; }

        public ObservableCollectionView<CardViewModel> AvailableCards { get; private set; }

        public ObservableCollection<CardViewModel> AllCards { get; } = new ObservableCollection<CardViewModel>();

        #endregion

        #region Collection Bindable Properties

        public bool IsAvailableCardsEmpty
        {
            get { return AvailableCards.Count == 0; }
        }

        public bool IsMyCardsEmpty
        {
            get { return MyCards.Count == 0; }
        }

        #endregion

        /// <summary>
        /// A view with no cards also counts as complete, since All is true for an empty sequence.
        /// </summary>
        public bool IsDeckComplete
        {
            get { return CurrentCards.All(model => !model.IsEmpty); }
        }

        public bool CanRateDeck
        {
            get { return IsDeckComplete && !SomethingSelected; }
        }

        /// <summary>
        /// Tolerates a null CurrentCards and then counts 0.
        /// </summary>
        private int CurrentNonEmptyCardsCount
        {
            get
            {
                return CurrentCards?.Count(c => !c.IsEmpty) ?? 0;
            }
        }

        /// <summary>
        /// Requires exactly Deck.DeckSize real cards in the Current view; saving, sharing and
        /// adding to favorites depend on it.
        /// </summary>
        public bool IsSavingDeckPossible
        {
            get { return CurrentNonEmptyCardsCount == Deck.DeckSize; }
        }
    }
}
