/*
 * Code-behind for a XAML content page compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeckSuggester.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPage
    {
        public AboutView()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
