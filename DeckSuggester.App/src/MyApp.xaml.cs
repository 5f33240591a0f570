/*
 * Starts the app either online or on an offline retry screen, depending on connectivity when the
 * app is constructed. StartConnected does one-time setup guarded by the static InstanceStarted
 * flag, reuses a static MainViewModel, builds the navigation page and broadcasts AppReadyMessage.
 * StartOffline shows a retry page and subscribes to connectivity changes, so a regained connection
 * or the button can still reach StartConnected. OnStart and OnResume load the initial deck only
 * after a connected start has finished.
 */
using DeckSuggester.App.Infrastructure;
using System;
using Xamarin.Forms;

namespace DeckSuggester.App
{
	public partial class MyApp : Application
	{
        /// <summary>
        /// Static, so it outlives any single MyApp instance in the process; it becomes true only at
        /// the end of StartConnected.
        /// </summary>
        static internal bool InstanceStarted = false;
        /// <summary>
        /// Static so that a repeated StartConnected, or a later MyApp instance, reuses the same
        /// view model instead of building a new one.
        /// </summary>
        static internal ViewModels.MainViewModel MainViewModel { get; private set; }
        static internal Page MainPageStatic { get; private set; }

        public static DateTime AppStartTime { get; private set; }

		public MyApp ()
		{
            AppStartTime = DateTime.Now;
            // Before the first hits: migrations, the cards download and the start timing.
            Services.AnalyticsService.Current.Init();

			InitializeComponent();

            // Connectivity is checked only here at construction; later changes are observed only
            // through the offline path.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                StartConnected();
            }
            else
            {
                StartOffline();
            }
		}

        void OnConnectivityChanged(object sender, EventArgs args)
        {
            if(Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                StartConnected();
            }
        }

        private void StartConnected()
        {
            if (!InstanceStarted)
            {
                // do once per app instance
                DeckSuggester.App.Migrations.MigrationService.Run();
                Infrastructure.CardsRepository.Fetch();
                Infrastructure.DecksRepository.InitializeAsync();
            }

            // On the first connected start this creates the view model; after an offline start
            // followed by a reconnect, any later call keeps that same instance.
            MainViewModel = MainViewModel == null ? new ViewModels.MainViewModel() : MainViewModel;

            // A new page is built on every call, so MainPage is always replaced even when setup is
            // skipped.
            var navigationPage = new NavigationPage(new DeckSuggester.App.Views.MainView());
            navigationPage.BindingContext = MainViewModel;
            MainPage = navigationPage;

            if (!InstanceStarted)
            {
                // handle message and do once per app instances
                MyToolkit.Messaging.Messenger.Default.Register<LoadDeckAtStartupMessage>(msg =>
                {
                    // The handler reads the static property when the message arrives, so it uses
                    // whatever view model is current then.
                    MainViewModel.SuggestDeckViewModel.LoadInitialDeckIfRequired(null);
                });
            }

            // It expects MainView to be a TabbedPage; otherwise null is passed.
            MainViewModel.UpdateToolbarHandlers(navigationPage.CurrentPage as TabbedPage);

            // Sent on every connected start, including each one triggered by reconnecting.
            MyToolkit.Messaging.Messenger.Default.SendAsync(new AppReadyMessage());

            // Set last so both one-time blocks above run on the first call.
            InstanceStarted = true;
        }

        private void StartOffline()
        {
            // Lets a returning connection move the app to the connected start without the button.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;

            Button tryAgainButton = new Button
            {
                Text = "Try again",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            tryAgainButton.Clicked += (sender, args) =>
            {
                // When still offline, the tap does nothing and the retry page stays.
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    StartConnected();
                }
            };

            MainPage = new ContentPage
            {
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,

                            Text = "Unable to connect with the server. Check your internet connection and try again."
                        },
                        tryAgainButton
                    },
                    Orientation = StackOrientation.Vertical
                }
            };
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            // After an offline start MainViewModel is still null, so there is nothing to load.
            if (!InstanceStarted)
            {
                return;
            }

            MainViewModel.SuggestDeckViewModel.LoadInitialDeckIfRequired(null);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            if (!InstanceStarted)
            {
                return;
            }
            
            // Same guard as OnStart: resuming from an offline start loads nothing.
            MainViewModel.SuggestDeckViewModel.LoadInitialDeckIfRequired(null);
        }
    }
}
