/*
 * Builds the four tab view models once and, when the tabbed page is set up, calls Initialize on
 * the three that need a second setup step.
 */
using MyToolkit.Model;
using Xamarin.Forms;

namespace DeckSuggester.App.ViewModels
{
    public class MainViewModel : ObservableObject
	{
        public SuggestDeckViewModel SuggestDeckViewModel { get; }
        public MyDecksViewModel MyDecksViewModel { get; }
        public AboutViewModel AboutViewModel { get; }
        public TopDecksViewModel TopDecksViewModel { get; }

		public MainViewModel()
		{
			SuggestDeckViewModel = new SuggestDeckViewModel();
			MyDecksViewModel = new MyDecksViewModel();
			AboutViewModel = new AboutViewModel();
			// The top decks tab receives the same suggestion view model instance, so it must be
			// created after SuggestDeckViewModel.
			TopDecksViewModel = new TopDecksViewModel(SuggestDeckViewModel);
		}

		public void UpdateToolbarHandlers(TabbedPage page)
		{
			// MyDecksViewModel creates its selection handler only in Initialize, and its commands
			// use that handler. This call must therefore happen before those commands run.
			SuggestDeckViewModel?.Initialize();
			MyDecksViewModel?.Initialize();
			TopDecksViewModel?.Initialize();
		}
	}
}
