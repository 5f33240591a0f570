/*
 * Sends view, timing, event and exception hits to Google Analytics through one shared tracker held
 * by a singleton. Init must run before the Track methods do anything: until it builds the tracker,
 * every Track call is skipped by its null-conditional call. Init takes the tracking key from a
 * platform provider when one is registered and otherwise keeps the built-in id. It swallows any
 * setup failure, which leaves tracking switched off.
 */
using System;
using GoogleAnalytics.Core;
using Version.Plugin;

namespace DeckSuggester.App.Services
{
    public sealed class AnalyticsService
    {
        public static AnalyticsService Current { get; } = new AnalyticsService();

        const string TrackingIdDebug = "UA-XXXXXXXX-X";

        /// <summary>
        /// Stays null until Init succeeds, so a failed or skipped Init turns each Track method into
        /// a no-op.
        /// </summary>
        GoogleAnalytics.Core.Tracker tracker;

        private AnalyticsService()
        {
        }

        public void Init()
        {
            // Any exception during setup is caught and dropped, so tracker stays null and the app
            // carries on without analytics.
            try
            {
                GoogleAnalytics.Core.GAServiceManager.Current.PayloadSent += (s, ev) =>
                {
                };
                GoogleAnalytics.Core.GAServiceManager.Current.PayloadFailed += (s, ev) =>
                {
                };
                GoogleAnalytics.Core.GAServiceManager.Current.PayloadMalformed += (s, ev) =>
                {
                };

                var trackingId = TrackingIdDebug;

#pragma warning disable CS0618 // Type or member is obsolete
                var provider = Xamarin.Forms.DependencyService.Get<IAnalyticsServiceProvider>();
                // Without a registered provider the constant id above is used.
                if (provider != null)
                    trackingId = provider.Key;
#pragma warning restore CS0618 // Type or member is obsolete

                GoogleAnalytics.Core.TrackerFactory.Config = new TrackerConfig
                {
                    AppVersion = CrossVersion.Current.Version,
                    TrackingId = trackingId,
                    AppName = "Dr.Decks",
                    AppId = ClientIdProvider.Current.GetId(),
                    ReportUncaughtExceptions = true,
                };
                this.tracker = new GoogleAnalytics.Core.TrackerFactory().GetTracker();
            }
            catch
            {
            }
        }

        public void TrackView(string name)
        {
            this.tracker?.SendView(name);
        }

        public void TrackTiming(TimeSpan time, string variable, string label = "")
        {
            // Every timing hit shares this one fixed category, and only variable and label differ
            // between them.
            this.tracker?.SendTiming(time, "Timing Category", variable, label);
        }

        public void TrackEvent(string category, string action)
        {
            this.tracker?.SendEvent(category, action);
        }

        public void TrackEvent(string category, string action, string label, long value)
        {
            this.tracker?.SendEvent(category, action, label, value);
        }

        public void TrackException(string description, bool isFatal = true)
        {
            this.tracker?.SendException(description, isFatal);
        }

    }
}
