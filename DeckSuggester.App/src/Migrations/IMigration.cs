/*
 * Contract for a migration: a check that takes a version string, and a step to run.
 */
namespace DeckSuggester.App.Migrations
{
    public interface IMigration
    {
        bool Required(string withVersion);
        void Execute();
    }
}
