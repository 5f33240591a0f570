/*
 * Shows a share action sheet for a deck and acts on the choice: opening the deck in the game
 * through the platform IShareDeckService, opening a web page keyed by the DeckInfo Id, or sharing
 * a link built from card game ids. A null deck returns before the sheet is shown, and Cancel or
 * any other result matches no case and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.ViewModels;
using Xamarin.Forms;

namespace DeckSuggester.App.Services
{
    public static class ShareDeckService
    {
        public const string OpenInClashRoyale = "Open deck in Clash Royale";
        public const string OpenInSuggester = "Open deck in Suggester";
        public const string ShareDeckLink = "Share deck link...";

        public static async Task Share(IEnumerable<CardViewModel> deckToShare)
        {
            if (deckToShare == null)
            {
                return;
            }

            var shareTarget = await Application.Current.MainPage.DisplayActionSheet("Share", "Cancel", null, OpenInClashRoyale, OpenInSuggester, ShareDeckLink);

            // Empty slots are dropped before the Id is derived; this is built for every choice,
            // although only the Suggester option reads it.
            var myDeck = new DeckInfo(deckToShare.Where(model => !model.IsEmpty).Select(model => model.Card.Id));

            switch (shareTarget)
            {
                case OpenInClashRoyale:
                    AnalyticsService.Current.TrackEvent("Suggester", "OpenInClashRoyale");
                    try
                    {
                        // Any error from building the code or from the platform call is caught and
                        // ignored, so a failure shows nothing to the user.
                        var shareCode = GetClashRoyaleDeckId(deckToShare);
                        await DependencyService.Get<IShareDeckService>().OpenInClashRoyale($"clashroyale://copyDeck?deck={shareCode}");
                    }
                    catch
                    {
                    }

                    break;
                case OpenInSuggester:
                    AnalyticsService.Current.TrackEvent("Suggester", "ShareDeck");
                    Device.OpenUri(new Uri("http://www.decks.example/drafter.html?deck=" + myDeck.Id));
                    break;
                case ShareDeckLink:
                    AnalyticsService.Current.TrackEvent("Suggester", "ShareDeckLink");
                    var clashRoyaleDeckId = GetClashRoyaleDeckId(deckToShare);
                    var deepLink = $"https://link.clashroyale.com/deck/en?deck={clashRoyaleDeckId}";
                    await DependencyService.Get<IShareDeckService>().ShareWithPrompt(deepLink);
                    break;
            }
        }

        private static string GetClashRoyaleDeckId(IEnumerable<CardViewModel> deckToShare)
        {
            // Game ids are joined with semicolons in deck order, and slots whose Card is null are
            // skipped; for example, game ids 10, null and 30 give "10;30".
            return string.Join(";", deckToShare.Select(x => x.Card?.GameId).Where(x => x.HasValue));
        }
    }
}
