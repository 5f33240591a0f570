/*
 * Builds URLs relative to a fixed API base and sends GET, POST or PUT requests through one shared
 * static HttpClient. PrepareQueryString and PrepareContent build the pieces that SendRequestAsync
 * takes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DeckSuggester.App.Helpers
{
    public static class RequestsHelper
    {
        private const string ApiUrl = "http://api.example/api/";
        private static readonly HttpClient Client = new HttpClient ();

        public static string PrepareQueryString (Dictionary<string, string> values)
        {
            // Each pair becomes key=value with a trailing & that is then trimmed, so {skip:0,
            // take:1} gives "skip=0&take=1"; an empty dictionary gives an empty string.
            return values.Aggregate ("", (current, p) => current + (p.Key + "=" + p.Value + "&")).TrimEnd ('&');
        }

        public static HttpContent PrepareContent (object obj)
        {
            return new StringContent (JsonConvert.SerializeObject (obj), Encoding.UTF8, "application/json");
        }

        public static async Task<HttpResponseMessage> SendRequestAsync (HttpMethodType method, string url, string queryString = null, HttpContent content = null)
        {
            // Stays NotFound for any method other than Get, Post or Put, so such calls return
            // without sending anything.
            var result = new HttpResponseMessage (HttpStatusCode.NotFound);
            // The "?" is added only when a non-blank query is present.
            queryString = string.IsNullOrWhiteSpace (queryString) ? "" : "?" + queryString;
            var uri = string.Format ("{0}{1}{2}", ApiUrl, url, queryString);

            switch (method) {
            case HttpMethodType.Get:
                result = await Client.GetAsync (uri);
                break;
            case HttpMethodType.Post:
                result = await Client.PostAsync (uri, content);
                break;
            case HttpMethodType.Put:
                result = await Client.PutAsync (uri, content);
                break;
            }

            return result;
        }


    }
}
