namespace DeckSuggester.Data
{
    /// <summary>
    /// Marks the assembly that holds the bundled data resources (data/cards/cards.json).
    /// </summary>
    public class DataAssemblyLoader
    {
    }
}
