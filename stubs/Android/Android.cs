// Stand-in for Android (Mono.Android): only the members that MainActivity and the Android
// implementations of the app's services call, plus the system side that AndroidHost drives
// (Launch, DeliverNewIntent, Stop). What the device shows, such as a started intent, it writes as
// a "device:" line to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
    }

    public static class Application
    {
        /// <summary>The running activity.</summary>
        public static Content.Context Context { get; internal set; }
    }

    public class Activity : Content.Context
    {
        public Content.Intent Intent { get; set; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnNewIntent(Content.Intent intent)
        {
        }

        /// <summary>The system starts the activity with the intent that launched it.</summary>
        public void Launch(Content.Intent intent)
        {
            // Application.Context here is the running activity; in Xamarin.Android it is the
            // application's context, not an activity.
            Application.Context = this;
            Intent = intent;
            OnCreate(null);
            OnStart();
            OnResume();
        }

        /// <summary>A single-task activity gets a later intent while it runs: pause, new intent, resume.</summary>
        public void DeliverNewIntent(Content.Intent intent)
        {
            OnPause();
            // The intent is replaced before OnNewIntent runs; on Android an activity's Intent
            // stays the launching one unless the activity sets it itself.
            Intent = intent;
            OnNewIntent(intent);
            OnResume();
        }

        public void Stop()
        {
            OnPause();
            OnStop();
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public void StartActivity(Intent intent)
        {
            // Only prints the intent; Android would start the activity that handles it, or throw
            // ActivityNotFoundException if none does.
            AndroidDevice.Show($"started intent {intent}");
        }
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        private Intent inner;

        public Intent(string action, Net.Uri data = null)
        {
            Action = action;
            Data = data;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        public string Type { get; private set; }
        public OS.Bundle Extras { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras = Extras ?? new OS.Bundle();
            Extras.PutString(name, value);
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            // Android's chooser stores the target as its ExtraIntent extra; this one keeps it in a
            // private field, so Extras holds only the title.
            return new Intent(ActionChooser) { inner = target }.PutExtra(ExtraTitle, title);
        }

        public override string ToString()
        {
            var parts = new List<string> { Action.Split('.').Last() };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add(Type);
            if (Extras != null) parts.Add(Extras.ToString());
            if (inner != null) parts.Add($"({inner})");
            return string.Join(" ", parts);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;

        public override string ToString() => string.Join(" ", values.Select(v => $"{v.Key.Split('.').Last()}=\"{v.Value}\""));
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string uri;

        private Uri(string uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uri) => new Uri(uri);

        public override string ToString() => uri;
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Gms.Ads
{
    /// <summary>Ads are not rebuilt: showing an interstitial only shows that it was shown.</summary>
    public static class InterstitialAd
    {
        public static void Show(Content.Context context) => AndroidDevice.Show("interstitial ad shown");
    }
}
