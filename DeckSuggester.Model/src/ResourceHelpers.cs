/*
 * Locates embedded resources in the assembly that contains DataAssemblyLoader. Resource names are
 * built from a shared prefix with cards and images subfolders, and the full card list is loaded
 * from the cards.json resource.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DeckSuggester.Model
{
    public static class ResourceHelpers
    {
        public const string DataResourcesPrefix = "DeckSuggester.Data.data.";

        public static readonly string CardsResourcesPrefix = $"{DataResourcesPrefix}cards.";
        public static readonly string ImagesResourcesPrefix = $"{DataResourcesPrefix}images.";

        private static Assembly dataAssembly = typeof(DeckSuggester.Data.DataAssemblyLoader).GetTypeInfo().Assembly;

        public static Stream GetEmbeddedDataResource(string resourceName)
        {
            return dataAssembly.GetManifestResourceStream(resourceName);
        }

        public static string GetCardDataResourceName(string normalizedName)
        {
            return $"{CardsResourcesPrefix}{normalizedName}.json";
        }

        public static string GetCardImageResourceName(string normalizedName, int size = -1)
        {
            var sizeString = (size == -1) ? string.Empty : $"@{size}";
            return $"{ImagesResourcesPrefix}{normalizedName}{sizeString}.png";
        }

        public static IEnumerable<Card> GetAllCards()
        {
            // GetManifestResourceStream returns null for an unknown name, which makes the
            // StreamReader constructor throw.
            using (var reader = new StreamReader(GetEmbeddedDataResource(GetCardDataResourceName("cards"))))
            {
                // The reader is disposed only after the whole list has been read and deserialized.
                return JsonConvert.DeserializeObject<List<Card>>(reader.ReadToEnd());
            }
        }
    }
}
