/*
 * Backs the app's about screen. It exposes a version label plus two commands that open external
 * pages through Device.OpenUri: one fixed website link and one social command whose string
 * parameter picks the destination. The view model listens on the default Messenger for
 * BrainUpdatedMessage so the bound version label re-reads its value.
 */
using System;
using DeckSuggester.App.Infrastructure;
using DeckSuggester.App.Services;
using MyToolkit.Command;
using MyToolkit.Messaging;
using MyToolkit.Model;
using Version.Plugin;
using Xamarin.Forms;

namespace DeckSuggester.App.ViewModels
{
	public class AboutViewModel : ObservableObject
	{
        public RelayCommand WebsiteCommand { get; private set; }
        public RelayCommand<string> SocialCommand { get; private set; }

        /// <summary>
        /// Recomputed on every read from CrossVersion, so a change notification is all a binding
        /// needs to pick up a new value.
        /// </summary>
        public string Version => $"v{CrossVersion.Current.Version}";

        public AboutViewModel()
        {
            WebsiteCommand = new RelayCommand(ExecuteWebsiteCommand);
            SocialCommand = new RelayCommand<string>(ExecuteSocialCommand);

            // The registration lasts for as long as the messenger holds the handler. Each
            // BrainUpdatedMessage only raises a change for Version, with no state of its own.
            Messenger.Default.Register<BrainUpdatedMessage>(m =>
            {
                RaisePropertyChanged(() => Version);
            });
        }

        private void ExecuteWebsiteCommand()
        {
            Device.OpenUri(new Uri("http://www.cardwise.example"));
        }

        public const string SocialFacebook = "facebook";
        public const string SocialTwitter = "twitter";
        public const string SocialInstagram = "instagram";
        public const string SocialEmail = "email";   
        public const string JoinClans = "clans";     
        /// <summary>
        /// The parameter values are the public constants above, so bindings can pass them as
        /// command parameters.
        /// </summary>
        private void ExecuteSocialCommand(string parameter)
        {
            // Any parameter that matches no case, including null, falls through and does nothing.
            switch (parameter)
            {
                case SocialFacebook:
                    Device.OpenUri(new Uri("https://www.facebook.com/cardwiseapp"));
                    break;
                case SocialEmail:
                    Device.OpenUri(new Uri("mailto:support@cardwise.example?subject=Contact Cardwise&body=Write here your message:"));
                    break;
                case SocialTwitter:
                    Device.OpenUri(new Uri("https://twitter.com/cardwiseapp"));
                    break;
                case SocialInstagram:
                    Device.OpenUri(new Uri("https://www.instagram.com/cardwiseapp/"));
                    break;
                case JoinClans:
                    // Only this destination is recorded in analytics, tagged with the current
                    // runtime platform name.
                    AnalyticsService.Current.TrackEvent("JoinClans", Device.RuntimePlatform.ToString());
                    Device.OpenUri(new Uri("http://cardwise.example/#join"));
                    break;
            }
        }
    }
}
