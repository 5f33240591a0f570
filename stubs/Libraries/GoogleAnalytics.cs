// Stand-in for the Google Analytics SDK (GoogleAnalytics.Core). No analytics service is reached:
// the tracker writes each hit, with the config's app name, version and client id, as one line to
// analytics.log in the device's app-data folder.
using System;
using System.IO;

namespace GoogleAnalytics.Core
{
    public class TrackerConfig
    {
        public string AppVersion { get; set; }
        public string TrackingId { get; set; }
        public string AppName { get; set; }
        public string AppId { get; set; }
        public bool ReportUncaughtExceptions { get; set; }
    }

    public class GAServiceManager
    {
        public static GAServiceManager Current { get; } = new GAServiceManager();

        public event EventHandler<string> PayloadSent;
        public event EventHandler<string> PayloadFailed;
        public event EventHandler<string> PayloadMalformed;

        /// <summary>
        /// Writes the hit synchronously on the caller's thread and raises PayloadSent at once,
        /// where the real SDK sends hits to Google Analytics over the network; here PayloadSent
        /// only means the line reached the file.
        /// </summary>
        internal void Send(string hit)
        {
            try
            {
                lock (this)
                {
                    File.AppendAllText(Path.Combine(DeviceSettings.AppDataFolder, "analytics.log"), hit + Environment.NewLine);
                }

                PayloadSent?.Invoke(this, hit);
            }
            catch (IOException)
            {
                PayloadFailed?.Invoke(this, hit);
            }
        }

        internal void Malformed(string hit) => PayloadMalformed?.Invoke(this, hit);
    }

    public class TrackerFactory
    {
        public static TrackerConfig Config { get; set; }

        public Tracker GetTracker() => new Tracker(Config);
    }

    public class Tracker
    {
        private readonly TrackerConfig config;

        internal Tracker(TrackerConfig config)
        {
            this.config = config;
        }

        public void SendView(string screenName) => Send($"view {screenName}");

        public void SendTiming(TimeSpan time, string category, string variable, string label) =>
            Send($"timing {category} | {variable} | {label} | {(long)time.TotalMilliseconds}ms");

        public void SendEvent(string category, string action) => Send($"event {category} | {action}");

        public void SendEvent(string category, string action, string label, long value) =>
            Send($"event {category} | {action} | {label} | {value}");

        public void SendException(string description, bool isFatal) =>
            Send($"exception {(isFatal ? "fatal" : "nonfatal")} | {description?.Replace(Environment.NewLine, " ").Replace("\n", " ")}");

        private void Send(string hit)
        {
            if (string.IsNullOrEmpty(config?.TrackingId))
            {
                GAServiceManager.Current.Malformed(hit);
                return;
            }

            GAServiceManager.Current.Send($"{hit} [{config.AppName} v{config.AppVersion} tid={config.TrackingId} cid={config.AppId}]");
        }
    }
}
