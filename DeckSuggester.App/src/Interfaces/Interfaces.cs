using System;
using System.Threading.Tasks;

namespace DeckSuggester.App.Interfaces
{
    /// <summary>
    /// Platform options given at start; DeckId holds deck data shared to the app.
    /// </summary>
    public interface IStartupOptions
    {
        string DeckId { get; set; }
    }

    public interface IScreenWidth
    {
        int GetWidth();
    }

    /// <summary>
    /// What the deck templates read from a deck: its average elixir cost and power.
    /// </summary>
    public interface IDeckInformationProvider
    {
        string AvgElixirCost { get; }
        double Power { get; }
    }

    public interface IAdmobInterstitial
    {
        void Show();
    }
}

namespace DeckSuggester.App.Services
{
    public interface IShareDeckService
    {
        Task OpenInClashRoyale(string uri);
        Task ShareWithPrompt(string text);
    }

    [Obsolete("The tracking id comes from the platform only while a provider is registered.")]
    public interface IAnalyticsServiceProvider
    {
        string Key { get; }
    }
}
