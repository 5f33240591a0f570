/*
 * Wraps the local Acr settings store in static calls. Set removes any existing entry under the key
 * before writing the new value. Get returns the given default when nothing is stored.
 */
using Acr.Settings;

namespace DeckSuggester.App.Infrastructure
{
    public class AppSettings
    {
        private static readonly ISettings settings;

        static AppSettings()
        {
            settings = Settings.Local;
        }

        public static void Set(string key, object value)
        {
            if (settings.Contains(key))
            {
                settings.Remove(key);
            }

            settings.Set(key, value);
        }

        public static T Get<T>(string key, T defaultValue = default(T))
        {
            return settings.Get(key, defaultValue);
        }
    }
}
