/*
 * Keeps at most one deck in the list marked IsSelected: selecting a row toggles that deck and
 * clears the rest, and both handlers reset the ListView's own selection so the same row can be
 * chosen again.
 */
using DeckSuggester.App.Helpers;
using DeckSuggester.App.ViewModels;
using DeckSuggester.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeckSuggester.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopDecksView : ContentPage
    {
        public TopDecksView()
        {
            InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, and
            // this return ends that second pass.
            if (e?.SelectedItem == null)
            {
                return;
            }

            var selectedDeck = e.SelectedItem as DeckViewModel;
            // Read before the loop clears every flag, so selecting an already selected deck turns
            // it off.
            var isSelected = selectedDeck?.IsSelected ?? false;

            foreach (DeckViewModel item in (ArenaViewModel)ListView.ItemsSource)
                item.IsSelected = false;

            if (selectedDeck != null)
                selectedDeck.IsSelected = !isSelected;

            ((ListView)sender).SelectedItem = null;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e?.Item == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
