/*
 * Moves decks kept under the MyDecks setting into the decks.json file that DecksRepository loads,
 * marking each one as a favorite. It runs only when the saved version equals string.Empty, which
 * is what MigrationService reads when no version is stored. After writing, the setting is
 * overwritten with an empty string rather than removed.
 */
using System.Collections.Generic;
using System.Linq;
using DeckSuggester.App.Infrastructure;
using Newtonsoft.Json;
using PCLStorage;

namespace DeckSuggester.App.Migrations
{
    public class Migrate_1_to_2 : IMigration
    {
        public bool Required(string withVersion)
        {
            return withVersion == string.Empty;
        }

        public void Execute()
        {
            // Read through the private DeckInfo shape below, whose Guid Id is ignored; only Cards
            // is carried over, and the new DeckInfo derives its string Id from them.
            var decks = AppSettings.Get<List<DeckInfo>>("MyDecks");
            if (decks != null)
            {
                var list = decks
                    .Select(deck => new Infrastructure.DeckInfo(deck.Cards) { IsFavorite = true }).ToList();

                var file = FileSystem.Current.LocalStorage.CreateFolderAsync("DecksRepository", CreationCollisionOption.OpenIfExists).Result.CreateFileAsync("decks.json", CreationCollisionOption.OpenIfExists).Result;
                file.WriteAllTextAsync(JsonConvert.SerializeObject(list, Formatting.Indented)).Wait(System.TimeSpan.FromSeconds(30));
                AppSettings.Set("MyDecks", string.Empty);
            }
        }

        private class DeckInfo
        {
            public System.Guid Id { get; set; }
            public IEnumerable<int> Cards { get; set; }
        }
    }
}
