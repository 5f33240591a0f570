/*
 * Names of app settings keys; Migrate_1_to_2 reads and clears the MyDecks setting through the same
 * name written as a literal.
 */
namespace DeckSuggester.App.Infrastructure
{
    public class SettingsKeys
    {
        public const string MyCards = "MyCards";
        public const string ReminderNotification = "ReminderNotification";
        public const string MyDecks = "MyDecks";
        public const string Version = "Version";
    }
}
