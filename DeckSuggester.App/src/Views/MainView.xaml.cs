/*
 * Root tab page that hides the navigation bar, switches to the deck suggestion tab when a deck is
 * loaded or an external deck arrives, and reports each tab change to analytics by the tab's
 * position.
 */
using DeckSuggester.App.Infrastructure;
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using DeckSuggester.App.ViewModels;
using Version.Plugin;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace DeckSuggester.App.Views
{
	public partial class MainView : TabbedPage
	{
		readonly Dictionary<int, string> pagesIds = new Dictionary<int, string>
		{
			{ 0, "MainPage" },
			{ 1, "Favorites" },
			{ 2, "TopDecks" },
			{ 3, "About" }
		};

		public MainView()
		{
			InitializeComponent();


			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, false);

			// Both messages lead to the same tab switch, and their content is not read.
			MyToolkit.Messaging.Messenger.Default.Register<DeckLoadedMessage>(m => SwitchToSuggestDeckPage());
			MyToolkit.Messaging.Messenger.Default.Register<ProcessExternalDeckMessage>(m => SwitchToSuggestDeckPage());
		}

		void SwitchToSuggestDeckPage()
		{
			var suggestDeckPage = this.FindByName<Page>("SuggestDeckPageName");
			// A missing named page leaves the current tab as it is.
			if (suggestDeckPage != null && CurrentPage != suggestDeckPage)
			{
				CurrentPage = suggestDeckPage;
			}
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
			Services.AnalyticsService.Current.TrackView(pagesIds[Children.IndexOf(CurrentPage)]);
		}
	}
}
