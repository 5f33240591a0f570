/*
 * Runs each listed migration whose Required check accepts the saved app version, then stores the
 * current app version so the next run compares against it. With no version stored, string.Empty is
 * passed. A failing migration is reported to analytics along with its stack trace, the remaining
 * ones still run, and the version is saved either way.
 */
using System.Collections.Generic;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Services;
using Version.Plugin;

namespace DeckSuggester.App.Migrations
{
    public static class MigrationService
    {
        private static readonly List<IMigration> migrationActions = new List<IMigration>
            {
                new Migrate_1_to_2()
            };

        public static void Run()
        {
            var savedVersion = AppSettings.Get(SettingsKeys.Version, string.Empty);

            foreach (var migration in migrationActions)
            {
                if (migration.Required(savedVersion))
                {
                    try
                    {
                        migration.Execute();
                    }
                    catch (System.Exception ex)
                    {
                        AnalyticsService.Current.TrackException(ex.Message + "\nStackTrace: \n" + ex.StackTrace, true);
                    }
                }
            }

            AppSettings.Set(SettingsKeys.Version, CrossVersion.Current.Version);
        }
    }
}
