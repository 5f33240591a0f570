/*
 * Puts Android behind three of the app's interfaces and registers each class with Xamarin.Forms'
 * DependencyService through the assembly attributes, so shared code can ask for them by interface.
 * StartupOptions only holds a value, while the sharing and ad calls go straight to the Android
 * system from the application context. Both sharing methods return an already completed task once
 * the intent is handed over, so awaiting them does not wait for the other app.
 */
using System.Threading.Tasks;
using Android.Content;
using DeckSuggester.App.Droid;
using DeckSuggester.App.Interfaces;
using DeckSuggester.App.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(StartupOptions))]
[assembly: Dependency(typeof(DroidShareDeckService))]
[assembly: Dependency(typeof(AdmobInterstitial))]

namespace DeckSuggester.App.Droid
{
    /// <summary>
    /// Holds the deck shared to the app until the suggester loads it.
    /// </summary>
    public class StartupOptions : IStartupOptions
    {
        public string DeckId { get; set; }
    }

    public class DroidShareDeckService : IShareDeckService
    {
        public Task OpenInClashRoyale(string uri)
        {
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
            return Task.CompletedTask;
        }

        public Task ShareWithPrompt(string text)
        {
            var intent = new Intent(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, text);
            Android.App.Application.Context.StartActivity(Intent.CreateChooser(intent, "Share deck"));
            return Task.CompletedTask;
        }
    }

    public class AdmobInterstitial : IAdmobInterstitial
    {
        public void Show()
        {
            Android.Gms.Ads.InterstitialAd.Show(Android.App.Application.Context);
        }
    }
}
