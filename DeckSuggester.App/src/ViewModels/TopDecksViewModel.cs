/*
 * Downloads two JSON feeds of decks, groups them into arenas, and lets the user step between
 * arenas and open or edit a deck. LoadTopDecks, started from the constructor, fetches the
 * per-arena feed and then the competitive feed on a background thread. It maps each deck's card
 * ids to cards from CardsRepository and hands the finished list to the main thread. Setting
 * CurrentArenaNumber picks the matching arena and rebuilds the selection handler for it, and
 * ChangeArenaCommand moves that number by a signed step.
 */
using DeckSuggester.App.Helpers;
using DeckSuggester.App.Infrastructure;
using MyToolkit.Command;
using MyToolkit.Messaging;
using MyToolkit.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Card = DeckSuggester.Model.Card;

namespace DeckSuggester.App.ViewModels
{
    /// <summary>
    /// Holds one deck entry from the per-arena feed: its vote counts, a scaled score and the card
    /// ids parsed from the entry's key.
    /// </summary>
    public class CardContract
    {
        public int Likes { get; set; }

        public int DontLikes { get; set; }

        public double Power { get; set; }

        public int[] CardsIds { get; set; }
    }

    /// <summary>
    /// One arena tab, holding its position and label, with its decks as the list's own items.
    /// </summary>
    public sealed class ArenaViewModel : List<DeckViewModel>
    {
        public int Index { get; }

        public string DisplayName { get; }

        public ArenaViewModel(int index, string displayName)
        {
            Index = index;
            DisplayName = displayName;
        }
    }

    public sealed class TopDecksViewModel : ObservableObject
    {
        readonly SuggestDeckViewModel suggestDeckViewModel;
        const string TopDecksDataUrl = "http://decks-data.example/assets/tops/top-decks.json";
        const string CompetitiveDecksDataUrl = "http://decks-data.example/assets/tops/competitive-decks.json";

        public RelayCommand<string> ChangeArenaCommand { get; private set; }

        /// <summary>
        /// Static, so each new TopDecksViewModel replaces both commands, and they then act on that
        /// latest instance.
        /// </summary>
        public static RelayCommand<DeckViewModel> EditDeckCommand { get; private set; }

        public static RelayCommand<DeckViewModel> OpenDeckCommand { get; private set; }

        public TopDecksViewModel(SuggestDeckViewModel suggestDeckViewModel)
        {
            this.suggestDeckViewModel = suggestDeckViewModel;
            this.ChangeArenaCommand = new RelayCommand<string>(this.ExecuteChangeArenaCommand, this.CanExecuteChangeArenaCommand);
            EditDeckCommand = new RelayCommand<DeckViewModel>(this.ExecuteEditDeck);

            OpenDeckCommand = new RelayCommand<DeckViewModel>(this.ExecuteOpenDeck);
            // Not awaited, so the constructor returns before any data arrives.
            this.LoadTopDecks();
        }

        async void ExecuteOpenDeck(DeckViewModel deckToOpen)
        {
            await Services.ShareDeckService.Share(deckToOpen.Cards);
        }

        void ExecuteEditDeck(DeckViewModel deckToEdit)
        {
            try
            {
                // Sends the underlying cards rather than the deck view models. SendAsync is not
                // awaited, so the selection is cleared right after dispatch, and it is still
                // cleared if building the message throws.
                Messenger.Default.SendAsync(new DeckLoadedMessage(deckToEdit.Cards.Select(c => c.Card)));
            }
            finally
            {
                this.selectionHandler.ClearSelection();                
            }
        }

        void ExecuteChangeArenaCommand(string direction)
        {
            // For example, number 3 with "-1" becomes 2, and the setter then switches
            // CurrentArena. Convert.ToInt16 throws on a string that is not a number.
            this.CurrentArenaNumber += Convert.ToInt16(direction);
            // Re-evaluated so that the button at either end of the range disables.
            this.ChangeArenaCommand.RaiseCanExecuteChanged();
        }

        bool CanExecuteChangeArenaCommand(string direction)
        {

            // The direction string is parsed as a signed step, for example "-1" or "1"; arenaToBe
            // must stay in 1 to 10, and there is no arena to change to until the decks are loaded.
            var arenaToBe = this.CurrentArenaNumber + Convert.ToInt16(direction);

            return this.AllArenas.Any() && arenaToBe >= 1 && arenaToBe <= 10;
        }

        /// <summary>
        /// Replaced on every arena change, and the old handler's status and cancel handlers are
        /// detached first.
        /// </summary>
        SelectionHandler<DeckViewModel, DeckSelectionChangedMessage> selectionHandler;

        ArenaViewModel currentArena;
        int currentArenaNumber;

        public ArenaViewModel CurrentArena
        {
            get
            {
                return this.currentArena;
            }
            private set
            {
                this.Set(ref this.currentArena, value);
            }
        }

        public int CurrentArenaNumber
        {
            get
            {
                return this.currentArenaNumber;
            }
            set
            {
                this.Set(ref this.currentArenaNumber, value);
                // Runs even when the value is unchanged, so assigning the same number still
                // rebuilds the selection handler.
                this.OnCurrentArenaChanged();
            }
        }

        List<ArenaViewModel> AllArenas { get; } = new List<ArenaViewModel>();

        void LoadTopDecks()
        {
            // The arenas are gathered on a background thread and added on the main thread, where
            // the UI reads the list.
            this.AllArenas.Clear();

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Runs in the background and nothing observes the task, so a network or parse
                // failure leaves AllArenas empty with no error shown. Without a connection
                // nothing is loaded at all.
                Task.Run(async () =>
                {
                    using (var client = new HttpClient())
                    {
                        var arenas = new List<ArenaViewModel>();
                        var rawResult = await client.GetStringAsync(TopDecksDataUrl);
                        dynamic json = JsonConvert.DeserializeObject(rawResult);
                        // Advances only for groups that held at least one deck, so empty groups in
                        // the feed leave no gaps in the numbering.
                        var index = 1;

                        foreach (var element in json)
                        {
                            var decks = new List<DeckViewModel>();
                            var deckCount = 1;

                            // Each deck has a Key of card ids joined by underscores and a Value
                            // with Likes, DontLikes and Score; for example the key "12_40_7"
                            // becomes the ids 12, 40 and 7.
                            foreach (var deck in element)
                            {
                                var cardContract = new CardContract
                                {
                                    Likes = (int)deck["Value"]["Likes"],
                                    DontLikes = (int)deck["Value"]["DontLikes"],
                                    Power = DeckInformationProvider.PowerItemsCount * (double)deck["Value"]["Score"],
                                    CardsIds = ((string)deck["Key"]).Split('_').Select(int.Parse).ToArray()
                                };

                                // Cards come back in repository order, not key order. Ids with no
                                // matching card are dropped, and an id repeated in the key still
                                // matches each repository card only once.
                                var cards = CardsRepository.Cards.Where(x => cardContract.CardsIds.Contains(x.Id)).ToList();

                                decks.Add(new DeckViewModel(cards) { Index = deckCount, Likes = cardContract.Likes });
                                deckCount++;
                            }

                            if (decks.Any())
                            {
                                // Groups 1 to 8 get their own name, while the ninth and every
                                // later group share the label "Arena 9+".
                                var viewModel = new ArenaViewModel(index, index < 9 ? $"Arena {index}" : "Arena 9+");
                                viewModel.AddRange(decks);

                                arenas.Add(viewModel);
                                index++;
                            }
                        }

                        rawResult = await client.GetStringAsync(CompetitiveDecksDataUrl);
                        json = JsonConvert.DeserializeObject(rawResult);
                        // Always numbered 10, the top of the allowed range, even when fewer
                        // per-arena groups loaded. OnCurrentArenaChanged clamps to the list, so
                        // number 10 then shows the last entry, which is this one.
                        var competitive = new ArenaViewModel(10, "Competitive");
                        var competitiveList = new List<DeckViewModel>();
                        var competitiveCount = 1;
                        foreach (var deck in json)
                        {
                            int[] cardsIds = ((string)deck["Id"]).Split('_').Select(int.Parse).ToArray();
                            var cards = CardsRepository.Cards.Where(x => cardsIds.Contains(x.Id)).ToList();

                            // Competitive decks carry no like count in this feed, and int.MinValue
                            // marks them.
                            competitiveList.Add(new DeckViewModel(cards) { Index = competitiveCount, Likes = int.MinValue });
                            competitiveCount++;
                        }

                        competitive.AddRange(competitiveList);
                        arenas.Add(competitive);

                        // The bound properties and commands change on the main thread.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            this.AllArenas.AddRange(arenas);

                            try
                            {
                                // Starts on the highest arena among the user's cards, so cards
                                // from arenas 2, 5 and 4 give 5. Max throws on an empty
                                // collection, and the catch then falls back to arena 1.
                                this.CurrentArenaNumber = this.suggestDeckViewModel.MyCards.Max(c => c.Card.Arena);
                            }
                            catch
                            { 
                                this.CurrentArenaNumber = 1; 
                            }

                            this.UpdateUI();
                        });
                    }
                });
            }
        }

        public void Initialize()
        {
            // do nothing
        }        

        /// <summary>
        /// Keeps CurrentArena and a fresh selection handler in step with the current number.
        /// </summary>
        void OnCurrentArenaChanged()
        {
            try
            {
                // Clamped to the last loaded arena, so a number past what the feed delivered shows
                // the final entry. The arena buttons stay disabled until AllArenas is loaded.
                this.CurrentArena = this.AllArenas.ElementAt(Math.Min(this.CurrentArenaNumber - 1, this.AllArenas.Count - 1));
            }
            finally
            {
                if (this.selectionHandler != null)
                {
                    this.selectionHandler.SelectionStatusChanged -= this.OnSelectionStatusChanged;
                    this.selectionHandler.SelectionCancelled -= this.OnSelectionCancelled;
                }

                // The new handler is bound to the arena now shown, and its command updates refresh
                // the arena buttons and the bound properties.
                this.selectionHandler = new SelectionHandler<DeckViewModel, DeckSelectionChangedMessage>(null, this.CurrentArena, true);
                this.selectionHandler.CommandsUpdated += (sender, args) => this.UpdateUI();
                this.selectionHandler.SelectionStatusChanged += this.OnSelectionStatusChanged;
                this.selectionHandler.SelectionCancelled += this.OnSelectionCancelled;
            }
        }

        void OnSelectionStatusChanged(object sender, SelectionStatusChangedEventArgs<DeckSelectionChangedMessage> args)
        {
            // nothing to do
        }

        void OnSelectionCancelled(object sender, EventArgs e)
        {
            // Clears the selection state of decks in every arena, not just the one currently
            // shown.
            this.AllArenas.SelectMany(x => x.ToList()).ForEach(c =>
            {
                c.ResetSelection();
            });

            this.UpdateUI();
        }

        void UpdateUI()
        {
            // The arena buttons are re-checked before all bindings are notified.
            this.ChangeArenaCommand.RaiseCanExecuteChanged();
            this.RaiseAllPropertiesChanged();
        }
    }
}
