/*
 * Holds known decks in a concurrent dictionary keyed by DeckInfo.Id. InitializeAsync must be
 * called first: it loads a JSON file from local storage on a background task and then sets
 * readyEvent. Instance waits up to 30 seconds for that signal before handing out the singleton.
 * Each create or update rewrites the file. Saves are gated by saveAvailableEvent and write only
 * favorites and decks whose rating is not NoVote.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeckSuggester.App.Services;
using DeckSuggester.Model;
using Newtonsoft.Json;
using PCLStorage;

namespace DeckSuggester.App.Infrastructure
{
    public class DecksRepository
    {
        private static readonly DecksRepository instance = new DecksRepository();
        /// <summary>
        /// Null until Initialize finishes; code that reaches it through Instance sees it set,
        /// because Instance waits for readyEvent.
        /// </summary>
        private static ConcurrentDictionary<string, DeckInfo> decksDictionary;
        /// <summary>
        /// Set once loading ends, whether or not the file could be read, and never reset.
        /// </summary>
        private static readonly ManualResetEvent readyEvent = new ManualResetEvent(false);
        /// <summary>
        /// Starts signaled; a save clears it before writing, and the write's continuation sets it
        /// again whether the write succeeded or faulted.
        /// </summary>
        private static readonly ManualResetEvent saveAvailableEvent = new ManualResetEvent(true);
        internal const string Folder = "DecksRepository";
        internal const string File = "decks.json";
        private readonly object locker = new object();

        private DecksRepository()
        {
        }

        public static DecksRepository Instance
        {
            get
            {
                // Throws instead of returning an instance whose dictionary may still be null.
                if (!readyEvent.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    throw new InvalidOperationException("Timeout initializing decks repository");
                }

                return instance;
            }
        }

        public static void InitializeAsync()
        {
            // Returns at once; any exception Initialize throws stays on the task and is not seen
            // here.
            Task.Factory.StartNew(() => instance.Initialize());
        }

        public void CreateOrUpdate(DeckInfo deck)
        {
            CreateOrUpdateCore(deck);
            Save();
        }

        /// <summary>
        /// The file is written once, after every deck has been applied.
        /// </summary>
        public void CreateOrUpdate(List<DeckInfo> decks)
        {
            foreach (var deck in decks)
            {
                CreateOrUpdateCore(deck);
            }

            Save();
        }

        public DeckInfo GetOrCreate(IEnumerable<int> ids)
        {
            if (ids == null)
            {
                throw new InvalidOperationException("Creating a decks with empty ids");
            }

            var list = ids.ToList();
            var id = list.ToDeckInfoId();
            // When a deck with this Id is stored, it is returned with its name, rating and counts;
            // otherwise a fresh DeckInfo with default user data is added. Nothing is saved here.
            return decksDictionary.GetOrAdd(id, x => new DeckInfo(list));
        }

        public IEnumerable<DeckInfo> GetDecksByUserRating(UserRating rating)
        {
            return decksDictionary.Values.Where(info => info.UserRating == rating);
        }

        public IEnumerable<DeckInfo> GetFavoriteDecks()
        {
            return decksDictionary.Values.Where(deck => deck.IsFavorite);
        }

        private void CreateOrUpdateCore(DeckInfo deck)
        {
            // A stored deck with the same Id is replaced outright by the new object; fields are
            // not merged.
            decksDictionary.AddOrUpdate(deck.Id, deck, (id, oldDeck) => deck);
        }

        /// <summary>
        /// Callers return at the first await that yields and don't wait for the file to be written.
        /// </summary>
        private async void Save()
        {
            // Waits up to 5 seconds for an earlier save to reopen the gate; on timeout this save
            // is dropped and only reported.
            if (!saveAvailableEvent.WaitOne(TimeSpan.FromSeconds(5)))
            {
                AnalyticsService.Current.TrackException("Timeout saving");
                return;
            }

            saveAvailableEvent.Reset();
            // Unrated decks that are not favorites are left out, so they don't survive a restart,
            // because Initialize only reads this file.
            var json = JsonConvert.SerializeObject(decksDictionary.Values.Where(x => x.IsFavorite || x.UserRating!=UserRating.NoVote), Formatting.Indented);
            // ReplaceExisting rewrites the whole file with the filtered set on each save.
            await (await (await FileSystem.Current.LocalStorage.CreateFolderAsync(Folder, CreationCollisionOption.OpenIfExists)).CreateFileAsync(File, CreationCollisionOption.ReplaceExisting))
                .WriteAllTextAsync(json).ContinueWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            AnalyticsService.Current.TrackException("Error saving");
                        }

                        saveAvailableEvent.Set();
                    });
        }

        private void Initialize()
        {
            // A call after loading has finished returns without touching the file.
            if (readyEvent.WaitOne(0))
            {
                return;
            }

            lock (locker)
            {
                // OpenIfExists creates the folder and file on first run, so there is always a file
                // to read.
                var file = FileSystem.Current.LocalStorage.CreateFolderAsync(Folder, CreationCollisionOption.OpenIfExists).Result
                    .CreateFileAsync(File, CreationCollisionOption.OpenIfExists).Result;

                // An empty file deserializes to null and becomes an empty store; of decks saved
                // with the same Id the last is kept. A file that can't be read is reported and
                // the store starts empty, so readers don't wait for it.
                try
                {
                    decksDictionary = new ConcurrentDictionary<string, DeckInfo>((JsonConvert.DeserializeObject<List<DeckInfo>>(file.ReadAllTextAsync().Result) ?? new List<DeckInfo>()).GroupBy(info => info.Id).ToDictionary(decks => decks.Key, decks => decks.Last()));
                }
                catch (Exception ex)
                {
                    AnalyticsService.Current.TrackException(ex.Message);
                    decksDictionary = new ConcurrentDictionary<string, DeckInfo>();
                }

                // Until this runs, Instance blocks; if opening the file throws above, this is
                // never reached and callers time out.
                readyEvent.Set();
            }
        }
    }
}
