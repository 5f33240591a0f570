/*
 * Drives the app end to end through AppSession. Each test starts a session, waits for text on the
 * rendered screen dump, and taps elements named by their screen text while waiting for a result
 * text. It then checks the screen, the files the app wrote in its data folder, the device lines in
 * the output, or server replies. The screen is plain text with one element per line, so the
 * helpers below cut it into sections between labels before card ids are read from it. A session
 * given an earlier session's appData reuses that folder, which is how the tests check what
 * survives a restart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static DeckSuggester.Tests.AppSession;

namespace DeckSuggester.Tests
{
    /// <summary>One test for each of the app's jobs, run through MainActivity as AndroidHost starts it.</summary>
    public class JobTests
    {
        const string Suggest = "button \"Suggest\"";
        const string Save = "button \"Save\"";
        const string ShareButton = "button \"Share\"";
        /// <summary>
        /// Eight game ids joined by semicolons, in the form the app accepts as shared text.
        /// SharedTextWithGameIdsBecomesTheCurrentDeck shows these ids becoming cards 1 to 8.
        /// </summary>
        const string SharedDeck = "26000001;26000002;26000003;26000004;26000005;26000006;26000007;26000008";

        /// <summary>
        /// The My Deck section ends at the first line naming elixir.png, so lines after that image
        /// are not read as deck cards.
        /// </summary>
        static string MyDeck(string screen) => Between(screen, "label \"My Deck\"", "elixir.png");

        /// <summary>
        /// My Cards is bounded by the next section's label, so forbidden cards are never counted
        /// here.
        /// </summary>
        static string MyCards(string screen) => Between(screen, "label \"My Cards\"", "label \"Forbidden Cards\"");

        /// <summary>
        /// Forbidden Cards is given null as its end marker, unlike the other two sections.
        /// </summary>
        static string Forbidden(string screen) => Between(screen, "label \"Forbidden Cards\"", null);

        /// <summary>The count shown beside a rating icon.</summary>
        static string Count(string screen, string icon)
        {
            // Splits the screen into lines so the label can be read from the line after the icon.
            var lines = screen.Split('\n').ToList();
            return Regex.Match(lines[lines.FindIndex(line => line.Contains($"Icons.{icon}.png")) + 1], "label \"(.*)\"").Groups[1].Value;
        }

        /// <summary>Taps Suggest and waits until the suggestion has been shown: Suggest is hidden while loading.</summary>
        static string SuggestDeck(AppSession app) => app.Tap(Suggest, Suggest);

        /// <summary>
        /// The first session checks the starting state: the three main tabs plus About, with My
        /// Deck current. The empty deck reads as eight zeros, and cards 1 to 22 are split between
        /// My Cards and Forbidden Cards. Card 14 is allowed while card 13 is forbidden, so the
        /// split does not follow id order.
        /// </summary>
        [Fact]
        public void StartOnlineOpensTheTabsWithTheDownloadedCards()
        {
            using (var app = new AppSession())
            {
                var screen = app.WaitFor("tab About");
                Assert.Contains("tab My Deck (current)", screen);
                Assert.Contains("tab Favorites", screen);
                Assert.Contains("tab Top Decks", screen);
                Assert.Equal(Enumerable.Repeat(0, 8), Cards(MyDeck(screen)));
                // Defaults: legendary cards and cards above arena 5 are forbidden.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 14 }, Cards(MyCards(screen)).OrderBy(id => id));
                Assert.Equal(new[] { 13, 15, 16, 17, 18, 19, 20, 21, 22 }, Cards(Forbidden(screen)).OrderBy(id => id));
            }

            // A decks file that can't be read is reported, and the app starts with no favourites.
            using (var app = new AppSession(prepare: folder => System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "DecksRepository")).FullName, "decks.json"), "[ { \"Id\": \"01_02")))
            {
                // The decks file is cut off inside a string, so it can't be parsed. The app still
                // reaches its tabs, and the failure appears as a fatal exception line in
                // analytics.log.
                app.WaitFor("tab About");
                Assert.Contains("No favorites yet", app.Tap("tab Favorites", "tab Favorites (current)"));
                Assert.Contains(app.ReadFile("analytics.log").Split('\n'), hit => hit.StartsWith("exception fatal | "));
            }
        }

        /// <summary>
        /// While offline the app shows Unable to connect, and Try again leaves it on that message.
        /// After the online command is sent, the My Deck tab appears with card 14's image, with no
        /// further tap needed.
        /// </summary>
        [Fact]
        public void StartOfflineWaitsUntilTheDeviceIsOnline()
        {
            using (var app = new AppSession(offline: true))
            {
                app.WaitFor("Unable to connect");
                Assert.Contains("Unable to connect", app.Tap("button \"Try again\"", "Try again"));
                app.Send("online");
                Assert.Contains("cards/14.png", app.WaitFor("tab My Deck (current)"));
            }
        }

        [Fact]
        public void FirstStartMovesOldFavouritesIntoTheDecksFile()
        {
            // Old settings keep favourites in MyDecks. These two entries hold the same eight cards
            // in reverse orders, so both lead to the deck id made from cards 1 to 8.
            using (var app = new AppSession(prepare: folder => System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "settings.json"),
                       "{ \"MyDecks\": [ { \"Id\": \"4f1c8e1a-7a43-4d7e-9a55-0e7d6a1f2b3c\", \"Cards\": [ 8, 7, 6, 5, 4, 3, 2, 1 ] }, " +
                       "{ \"Id\": \"9b2d7f3c-1e5a-4c8b-b6d4-2a9e0f7c5d18\", \"Cards\": [ 1, 2, 3, 4, 5, 6, 7, 8 ] } ] }")))
            {
                app.WaitFor("tab About");
                // The same deck kept twice becomes one favourite.
                var screen = app.Tap("tab Favorites", "tab Favorites (current)");
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, Cards(screen));
                // After the move, settings record Version 2.0.0 and MyDecks is emptied. The decks
                // file holds the deck as a favourite.
                var settings = JObject.Parse(app.ReadFile("settings.json"));
                Assert.Equal("2.0.0", (string)settings["Version"]);
                Assert.Equal(string.Empty, (string)settings["MyDecks"]);
                Assert.True((bool)JArray.Parse(app.ReadFile("DecksRepository/decks.json"))[0]["IsFavorite"]);
            }
        }

        /// <summary>
        /// MyDecks holds a string instead of a list, so the move fails. Version is still written as
        /// 2.0.0, and the logged fatal exception includes its stack trace.
        /// </summary>
        [Fact]
        public void AFailingMigrationIsReportedAndNotRetried()
        {
            using (var app = new AppSession(prepare: folder => System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "settings.json"),
                       "{ \"MyDecks\": \"not a list of decks\" }")))
            {
                app.WaitFor("tab About");
                Assert.Equal("2.0.0", (string)JObject.Parse(app.ReadFile("settings.json"))["Version"]);
                Assert.Contains(app.ReadFile("analytics.log").Split('\n'), hit => hit.StartsWith("exception fatal | ") && hit.Contains("StackTrace:"));
            }
        }

        /// <summary>
        /// Tapping a card selects it and offers actions for its level. A card in My Cards gets Add
        /// and Don't use, a forbidden card gets Use, and Cancel drops the selection.
        /// </summary>
        [Fact]
        public void SortedCardsMoveOneLevelAtATimeAndComeBackAtTheNextStart()
        {
            string appData;
            using (var app = new AppSession())
            {
                appData = app.AppData;
                app.WaitFor("tab About");
                var screen = app.Tap("cards/02.png", "button \"Add\"");
                Assert.Contains("button \"Don't use\"", screen);
                // Cards of other levels are deactivated while a card is selected: tapping one does nothing.
                screen = app.Tap("cards/13.png", "button \"Add\"");
                Assert.Contains("cards/13.png (opacity 0.3)", screen);
                // Exactly one selection mark remains, so the tap on the dimmed card 13 did not
                // select it.
                Assert.Single(screen.Split('\n'), line => line.Contains("select.png"));

                // Add puts card 2 into the first slot of My Deck and takes it out of My Cards.
                screen = app.Tap("button \"Add\"", Suggest);
                Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0, 0 }, Cards(MyDeck(screen)));
                Assert.DoesNotContain(2, Cards(MyCards(screen)));

                // Card 19 starts forbidden. Use moves it into My Cards.
                app.Tap("cards/19.png", "button \"Use\"");
                screen = app.Tap("button \"Use\"", Suggest);
                Assert.Contains(19, Cards(MyCards(screen)));

                // Cancel clears the selection and leaves card 5 where it was.
                app.Tap("cards/05.png", "button \"Cancel\"");
                Assert.DoesNotContain("select.png", app.Tap("button \"Cancel\"", Suggest));
            }

            // A new session on the same data folder shows card 2 in the deck and card 19 in My
            // Cards, so both moves were stored.
            using (var app = new AppSession(appData: appData))
            {
                var screen = app.WaitFor("tab About");
                Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0, 0 }, Cards(MyDeck(screen)));
                Assert.Contains(19, Cards(MyCards(screen)));
            }
        }

        /// <summary>
        /// The first suggestion fills the empty deck, and every suggested card carries a
        /// firstaid.png mark, eight in all. The labels 3.0 and four stars, and the counts 14 and 1,
        /// are what this store gives for that deck.
        /// </summary>
        [Fact]
        public void SuggestFillsTheDeckAndKeepMakesSuggestedCardsFixed()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                var screen = SuggestDeck(app);
                // The best deck of the store without forbidden cards.
                Assert.Equal(new[] { 5, 6, 7, 8, 9, 10, 11, 12 }, Cards(MyDeck(screen)).OrderBy(id => id));
                Assert.Equal(8, Regex.Matches(MyDeck(screen), "firstaid.png").Count);
                Assert.Contains("label \"3.0\"", screen);
                Assert.Contains("label \"★★★★☆\"", screen);
                Assert.Equal("14", Count(screen, "like_inactive"));
                Assert.Equal("1", Count(screen, "unlike_inactive"));

                // Keep on card 9 fixes it, so its mark goes and seven remain.
                app.Tap("cards/09.png", "button \"Keep\"");
                screen = app.Tap("button \"Keep\"", Suggest);
                Assert.Equal(7, Regex.Matches(MyDeck(screen), "firstaid.png").Count);

                // The next suggestion leaves card 9 in place and marks only the seven cards around
                // it.
                screen = SuggestDeck(app);
                Assert.Contains(9, Cards(MyDeck(screen)));
                Assert.Equal(7, Regex.Matches(MyDeck(screen), "firstaid.png").Count);
                // The next deck keeps card 9 and is the next best deck holding it.
                screen = SuggestDeck(app);
                Assert.Equal(new[] { 1, 3, 5, 7, 9, 11, 12, 14 }, Cards(MyDeck(screen)).OrderBy(id => id));
                Assert.Equal(7, Regex.Matches(MyDeck(screen), "firstaid.png").Count);
            }
        }

        [Fact]
        public void SuggestSaysOopsWhenNoDeckFits()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                // No deck of the store holds cards 1, 4 and 14 without a forbidden card.
                app.Tap("cards/01.png", "button \"Add\"");
                app.Tap("cards/04.png", "button \"Add\"");
                app.Tap("cards/14.png", "button \"Add\"");
                app.Tap("button \"Add\"", Suggest);
                // With no fitting deck, Suggest shows the Oops alert. The deck keeps only the
                // three chosen cards and five empty slots.
                app.Tap(Suggest, "dialog: alert \"Oops\"");
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 4, 14 }, Cards(MyDeck(app.Screen)).OrderBy(id => id));
            }
        }

        [Fact]
        public void EveryTwentyFifthSuggestionShowsAnInterstitial()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                // The check runs before each of the 25 suggestions, so no interstitial appears
                // during the first 24. After the 25th, exactly one line reports it.
                for (var i = 1; i <= 25; i++)
                {
                    Assert.DoesNotContain("interstitial", app.Output);
                    SuggestDeck(app);
                }

                Assert.Single(app.Output.Split('\n'), line => line == "device: interstitial ad shown");
            }
        }
    
        /// <summary>
        /// Liking the suggested deck raises the shown count from 14 to 15. The deck is stored under
        /// its id with UserRating 1, and the server's suggest reply for the same eight cards
        /// reports 15 likes.
        /// </summary>
        [Fact]
        public void RatingTheDeckTogglesAndReachesTheServer()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                SuggestDeck(app);
                var screen = app.Tap("Icons.like_inactive.png", "Icons.like.png");
                Assert.Equal("15", Count(screen, "like"));
                var deck = JArray.Parse(app.ReadFile("DecksRepository/decks.json")).Single();
                Assert.Equal("05_06_07_08_09_10_11_12", (string)deck["Id"]);
                Assert.Equal(1, (int)deck["UserRating"]);
                Assert.Contains("\"Likes\":15", app.Get("http://api.example/api/suggest?skip=0&take=1&exclude=&with=5,6,7,8,9,10,11,12"));

                // Rating bad replaces good; rating bad again clears the rating.
                screen = app.Tap("Icons.unlike_inactive.png", "Icons.unlike.png");
                Assert.Contains("Icons.like_inactive.png", screen);
                // UserRating 2 is the stored form of the bad rating.
                Assert.Equal(2, (int)JArray.Parse(app.ReadFile("DecksRepository/decks.json")).Single()["UserRating"]);
                screen = app.Tap("Icons.unlike.png", "Icons.unlike_inactive.png");
                Assert.Contains("Icons.like_inactive.png", screen);
                // An unrated deck that is no favourite is not kept.
                Assert.Empty(JArray.Parse(app.ReadFile("DecksRepository/decks.json")));
            }
        }

        [Fact]
        public void SavedDecksAreListedInFavorites()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                SuggestDeck(app);
                // After Save the heart shows as disabled. The Favorites tab then lists the eight
                // suggested cards in place of the empty message.
                var screen = app.Tap(Save, "heart64.png (disabled)");
                Assert.DoesNotContain("disabledHeart64", screen);
                screen = app.Tap("tab Favorites", "tab Favorites (current)");
                Assert.Equal(new[] { 5, 6, 7, 8, 9, 10, 11, 12 }, Cards(screen).OrderBy(id => id));
                Assert.DoesNotContain("No favorites yet", screen);
            }
        }

        [Fact]
        public void FavoritesEditShareAndDeleteTheSelectedDeck()
        {
            // The shared deck is one that the server has no ratings for.
            using (var app = new AppSession(share: "26000001;26000002;26000003;26000004;26000005;26000006;26000007;26000009"))
            {
                app.WaitFor("tab About");
                // The shared deck is saved first and the suggested deck second, giving two
                // favourites of eight cards each, 16 in all.
                app.Tap(Save, "heart64.png (disabled)");
                SuggestDeck(app);
                app.Tap(Save, "heart64.png (disabled)");
                var screen = app.Tap("tab Favorites", "tab Favorites (current)");
                Assert.Equal(16, Cards(screen).Count);

                // Card 1 is only in the shared deck, so tapping it selects that deck. A single
                // Delete button shows, and Edit opens the deck on My Deck.
                screen = app.Tap("cards/01.png", "button \"Edit\"");
                Assert.Single(screen.Split('\n'), line => line.Contains("button \"Delete\""));
                screen = app.Tap("button \"Edit\"", "tab My Deck (current)");
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 9 }, Cards(MyDeck(screen)).OrderBy(id => id));
                // Waiting for a label "0" lets the rating counts arrive. Both counts are 0 for
                // this deck.
                screen = app.WaitFor("label \"0\"");
                Assert.Equal("0", Count(screen, "like_inactive"));
                Assert.Equal("0", Count(screen, "unlike_inactive"));

                app.Tap("tab Favorites", "tab Favorites (current)");
                // Sharing through the action sheet's first button starts a VIEW intent and returns
                // to the Favorites screen.
                app.Tap("cards/01.png", ShareButton);
                app.Tap(ShareButton, "dialog: action sheet");
                app.AnswerButton(0);
                app.WaitFor("button \"Delete\"");
                Assert.Contains("device: started intent VIEW", app.Output);

                // Cancel in the confirmation keeps both decks. Delete removes the selected one,
                // leaving eight cards and a single favourite in the decks file.
                app.Tap("button \"Delete\"", "dialog: alert \"Confirmation\"");
                app.Send("answer Cancel");
                Assert.Equal(16, Cards(app.WaitFor("Favorites (current)")).Count);
                app.Tap("cards/01.png", "button \"Delete\"");
                app.Tap("button \"Delete\"", "dialog: alert \"Confirmation\"");
                app.Send("answer Delete");
                screen = app.WaitFor("Favorites (current)");
                Assert.Equal(8, Cards(screen).Count);
                Assert.DoesNotContain(1, Cards(screen));
                Assert.Single(JArray.Parse(app.ReadFile("DecksRepository/decks.json")), deck => (bool)deck["IsFavorite"]);
            }
        }

        [Fact]
        public void ShareOffersTheGameTheWebSuggesterAndALink()
        {
            // Each of the three action sheet buttons is tried in turn. The first starts a VIEW
            // intent whose deck parameter holds the eight game ids. The second opens the web
            // suggester with the deck id. The third starts a chooser that sends a text link
            // containing the ids.
            using (var app = new AppSession(share: SharedDeck))
            {
                app.WaitFor("tab About");
                app.Tap(ShareButton, "dialog: action sheet");
                app.AnswerButton(0);
                app.WaitFor(Suggest);
                app.Tap(ShareButton, "dialog: action sheet");
                app.AnswerButton(1);
                app.WaitFor(Suggest);
                app.Tap(ShareButton, "dialog: action sheet");
                app.AnswerButton(2);
                app.WaitFor(Suggest);
                var shown = app.Output.Split('\n').Where(line => line.StartsWith("device:")).ToList();
                var view = shown.Single(line => line.StartsWith("device: started intent VIEW "));
                // The ids in the VIEW intent may come in any order, so they are sorted before
                // being compared with 26000001 to 26000008.
                Assert.Equal(Enumerable.Range(26000001, 8), Regex.Match(view, @"copyDeck\?deck=([\d;]+)$").Groups[1].Value.Split(';').Select(int.Parse).OrderBy(id => id));
                Assert.Contains("device: opened http://www.decks.example/drafter.html?deck=01_02_03_04_05_06_07_08", shown);
                Assert.Contains(shown, line => line.StartsWith("device: started intent CHOOSER") && line.Contains("(SEND text/plain TEXT=\"https://") && line.Contains("deck=") && line.Contains("26000008"));
            }
        }

        [Fact]
        public void TopDecksChangeArenaAndEditADeck()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                // Opens on the highest arena among my cards (card 14, arena 5).
                var screen = app.Tap("tab Top Decks", "label \"Arena 5\"");
                Assert.Contains("label \"14 likes\"", screen);
                app.Tap("button \"<\"", "label \"Arena 4\"");
                for (var arena = 5; arena <= 9; arena++)
                    app.Tap("button \">\"", arena < 9 ? $"label \"Arena {arena}\"" : "label \"Arena 9+\"");

                // On Competitive the > button is disabled and no like counts are shown.
                screen = app.Tap("button \">\"", "label \"Competitive\"");
                Assert.Contains("button \">\" (disabled)", screen);
                Assert.DoesNotContain("likes\"", screen);

                // Editing the deck that holds card 21 puts its eight cards on My Deck.
                app.Tap("cards/21.png", "button \"Edit\"");
                screen = app.Tap("button \"Edit\"", "tab My Deck (current)");
                Assert.Equal(new[] { 1, 3, 12, 16, 17, 18, 21, 22 }, Cards(MyDeck(screen)).OrderBy(id => id));
            }

            // Without the server there are no arenas to change to.
            using (var app = new AppSession(withServer: false))
            {
                app.WaitFor("tab About");
                Assert.Contains("button \">\" (disabled)", app.Tap("tab Top Decks", "tab Top Decks (current)"));
                // Tapping the disabled > leaves the tab as it is, and the device reports that the
                // button is not enabled.
                app.Tap("button \">\"", "tab Top Decks (current)");
                Assert.Contains("device: it is not enabled", app.Output);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndOpensTheLinks()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("tab About");
                // The About tab shows v2.0.0. The site label and the two image links each open a
                // link, and the screen stays on About.
                var screen = app.Tap("tab About", "tab About (current)");
                Assert.Contains("label \"v2.0.0\"", screen);
                app.Tap("label \"http://www.cardadvisor.example\"", "v2.0.0");
                app.Tap("facebook.png", "v2.0.0");
                app.Tap("email.png", "v2.0.0");
                Assert.Contains("device: opened http://www.cardwise.example", app.Output);
                Assert.Contains("device: opened https://www.facebook.com/cardwiseapp", app.Output);
                Assert.Contains("device: opened mailto:support@cardwise.example", app.Output);
            }
        }

        [Fact]
        public void SharedTextWithGameIdsBecomesTheCurrentDeck()
        {
            using (var app = new AppSession(share: SharedDeck))
            {
                var screen = app.WaitFor("tab About");
                // Shared text given at start becomes the deck, and game ids 26000001 to 26000008
                // show as cards 1 to 8.
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, Cards(MyDeck(screen)).OrderBy(id => id));

                app.Tap("tab Top Decks", "tab Top Decks (current)");
                // Text shared later switches the app to My Deck even from Top Decks. The words
                // before the ids are passed over, and ids up to 26000012 map to cards up to 12.
                app.Send("share Try this deck: 26000009;26000010;26000011;26000012;26000005;26000006;26000007;26000008");
                screen = app.WaitFor("tab My Deck (current)");
                Assert.Equal(new[] { 5, 6, 7, 8, 9, 10, 11, 12 }, Cards(MyDeck(screen)).OrderBy(id => id));

                // An empty shared text is ignored and leaves the deck as it is.
                app.Send("share  ");
                screen = app.WaitFor("tab My Deck (current)");
                Assert.Equal(new[] { 5, 6, 7, 8, 9, 10, 11, 12 }, Cards(MyDeck(screen)).OrderBy(id => id));
            }
        }

        [Fact]
        public void AnalyticsHitsCarryThePerInstallClientId()
        {
            // Every hit in analytics.log ends with the same suffix carrying the client id from
            // settings.json. A second session on the same data folder finds the same id.
            string appData, clientId;
            using (var app = new AppSession())
            {
                appData = app.AppData;
                app.WaitFor("tab About");
                app.Tap("tab Favorites", "tab Favorites (current)");
                app.Tap("tab My Deck", "tab My Deck (current)");
                SuggestDeck(app);
                app.Tap("Icons.like_inactive.png", "Icons.like.png");
                // The log and settings are read only after Quit.
                app.Quit();

                clientId = ClientId(app);
                var hits = app.ReadFile("analytics.log").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
                Assert.All(hits, hit => Assert.EndsWith($"[Dr.Decks v2.0.0 tid=UA-XXXXXXXX-X cid={clientId}]", hit));
                // The hits hold a Favorites view, an App started timing, and the like event with
                // category Good, the deck id and the value 1.
                Assert.Contains(hits, hit => hit.StartsWith("view Favorites"));
                Assert.Contains(hits, hit => hit.StartsWith("timing Timing Category | App started | v2.0.0"));
                Assert.Contains(hits, hit => hit.StartsWith("event UserRatedDeck | Good | 05_06_07_08_09_10_11_12 | 1"));
            }

            using (var app = new AppSession(appData: appData))
            {
                app.WaitFor("tab About");
                app.Quit();
                Assert.Equal(clientId, ClientId(app));
            }
        }

        /// <summary>
        /// Reads ClientID from settings.json as a string.
        /// </summary>
        static string ClientId(AppSession app) => (string)JObject.Parse(app.ReadFile("settings.json"))["ClientID"];
    }
}
