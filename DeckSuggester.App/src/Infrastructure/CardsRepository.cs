/*
 * Keeps an in-memory card list filled by downloading a zip archive and parsing its cards.json
 * entry. Fetch does nothing without a connection, blocks its caller while a background task
 * downloads, and reports any error to analytics instead of throwing. GetByGameId searches whatever
 * list is currently loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using DeckSuggester.App.Services;
using DeckSuggester.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace DeckSuggester.App.Infrastructure
{
    internal static class CardsRepository
    {
        private const string UpdateInfoUrl = "http://decks.example/updates/cards/";
        private const string RemoteCardsFile = "cards.zip";

        public static List<Card> Cards { get; } = new List<Card>();

        public static void Fetch()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The caller waits at most 30 seconds; after a timeout the task keeps running
                    // and may still replace the list later, while errors raised before then come
                    // out of Wait and are caught below.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        using (var httpClient = new HttpClient())
                        using (var zip = await httpClient.GetStreamAsync($"{UpdateInfoUrl}{RemoteCardsFile}"))
                        using (var archive = new MemoryStream())
                        {
                            zip.CopyTo(archive);

                            using (var zipArchive = new ZipArchive(archive))
                            {
                                var cardsEntry = zipArchive.Entries.FirstOrDefault(x => x.Name.ToLowerInvariant() == "cards.json");
                                if (cardsEntry != null)
                                {
                                    using (var reader = new StreamReader(cardsEntry.Open()))
                                    {
                                        // The list is cleared only once the entry is found, so an
                                        // archive without it leaves the old cards in place; a
                                        // parse failure after this line leaves the list empty.
                                        Cards.Clear();
                                        Cards.AddRange(JsonConvert.DeserializeObject<List<Card>>(reader.ReadToEnd()));
                                    }
                                }
                            }
                        }
                    }).Wait(TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.Current.TrackException(ex.Message);
            }
        }

        /// <summary>
        /// Returns null when no loaded card has that game id.
        /// </summary>
        public static Card GetByGameId(int gameId)
        {
            return Cards.FirstOrDefault(x => x.GameId == gameId);
        }
    }
}
