/*
 * Hands out a client id kept in local settings, creating and storing a new GUID string on the
 * first call or whenever the stored value is blank. The lock covers the read, check and write, so
 * two concurrent first calls get the same id.
 */
using System;
using Acr.Settings;

namespace DeckSuggester.App.Services
{
    public sealed class ClientIdProvider
    {
        public static ClientIdProvider Current { get; } = new ClientIdProvider();

        private const string ClientIdKey = "ClientID";

        private readonly object locker = new object();
        private ClientIdProvider()
        {
        }

        public string GetId()
        {
            lock (locker)
            {
                var id = Settings.Local.Get<string>(ClientIdKey, null);
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = Guid.NewGuid().ToString();
                    Settings.Local.Set(ClientIdKey, id);
                }

                return id;
            }
        }
    }
}
