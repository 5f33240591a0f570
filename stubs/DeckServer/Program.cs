// Stand-in for the app's servers (cards download, suggestions, ratings, top decks), which can't be
// had here. It listens on 127.0.0.1 at the port given as its argument; the app reaches it
// unchanged through http_proxy, and it answers by path from its deck store (decks.json beside it)
// and the card catalogue of DeckSuggester.Data.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeckSuggester.Model;
using Newtonsoft.Json;

namespace DeckServer
{
    public class StoredDeck
    {
        public List<int> Cards { get; set; }
        public int Likes { get; set; }
        public int DontLikes { get; set; }

        [JsonIgnore]
        public string Id => Cards.ToDeckInfoId();

        [JsonIgnore]
        public double Score => (Likes + 1.0) / (Likes + DontLikes + 2.0);
    }

    public static class Program
    {
        static List<StoredDeck> store;
        static Dictionary<int, Card> catalogue;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            store = JsonConvert.DeserializeObject<List<StoredDeck>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "decks.json")));
            catalogue = ResourceHelpers.GetAllCards().ToDictionary(card => card.Id);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"DeckServer listening on 127.0.0.1:{port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = reader.ReadLine();
                // Headers are read and dropped, and no request body is ever read, so a payload
                // sent with a request is ignored where an HTTP server would read it by its
                // Content-Length; the path and query string are the only input.
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                var target = requestLine?.Split(' ').ElementAtOrDefault(1) ?? "/";
                var uri = new Uri(target.StartsWith("/") ? "http://localhost" + target : target);
                var query = uri.Query.TrimStart('?').Split('&').Where(p => p.Contains('='))
                    .ToDictionary(p => p.Substring(0, p.IndexOf('=')), p => WebUtility.UrlDecode(p.Substring(p.IndexOf('=') + 1)));

                var (status, type, body) = Answer(uri.AbsolutePath, query);
                // Each connection gets exactly one response and is then closed, where HTTP/1.1
                // keeps connections open by default; Connection: close tells the client so.
                var head = $"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
        }

        static (string, string, byte[]) Answer(string path, Dictionary<string, string> query)
        {
            lock (store)
            {
                switch (path)
                {
                    case "/updates/cards/cards.zip":
                        return ("200 OK", "application/zip", CardsZip());
                    case "/api/suggest":
                        return Json(Suggest(Ids(query, "with"), Ids(query, "exclude"))
                            .Skip(int.Parse(query["skip"])).Take(int.Parse(query["take"])).Select(Info));
                    case "/api/favorites":
                        return Json(Info(Rate(Ids(query, "deckCards"), int.Parse(query["action"]))));
                    case "/assets/tops/top-decks.json":
                        return Json(Enumerable.Range(1, 9).Select(arena => Suggest(new List<int>(), new List<int>())
                            .Where(deck => arena == 9 || deck.Cards.All(id => catalogue[id].Arena <= arena))
                            .Take(5)
                            .Select(deck => new { Key = deck.Id, Value = new { deck.Likes, deck.DontLikes, deck.Score } })));
                    case "/assets/tops/competitive-decks.json":
                        return Json(Suggest(new List<int>(), new List<int>()).Take(5).Select(deck => new { deck.Id }));
                    default:
                        return ("404 Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
        }

        static List<int> Ids(Dictionary<string, string> query, string key) =>
            query.TryGetValue(key, out var value)
                ? value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList()
                : new List<int>();

        /// <summary>Decks holding every wanted card and no excluded one, best score first.</summary>
        static IEnumerable<StoredDeck> Suggest(List<int> with, List<int> exclude) =>
            store.Where(deck => with.All(deck.Cards.Contains) && !exclude.Any(deck.Cards.Contains))
                .OrderByDescending(deck => deck.Score).ThenByDescending(deck => deck.Likes).ToList();

        static StoredDeck Rate(List<int> cards, int action)
        {
            var id = cards.ToDeckInfoId();
            var deck = store.FirstOrDefault(d => d.Id == id);
            if (deck == null)
            {
                deck = new StoredDeck { Cards = cards.OrderBy(c => c).ToList() };
                store.Add(deck);
            }

            if (action < 0)
                deck.DontLikes++;
            else
                deck.Likes++;

            return deck;
        }

        static object Info(StoredDeck deck) => new { deck.Id, deck.Likes, deck.DontLikes, deck.Score };

        static (string, string, byte[]) Json(object value) =>
            ("200 OK", "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        static byte[] CardsZip()
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                using (var entry = zip.CreateEntry("cards.json").Open())
                using (var cards = ResourceHelpers.GetEmbeddedDataResource(ResourceHelpers.GetCardDataResourceName("cards")))
                {
                    cards.CopyTo(entry);
                }

                return memory.ToArray();
            }
        }
    }
}
