/*
 * Code-behind for a compiled XAML page that loads its markup, then keeps its content inside the
 * iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DeckSuggester.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavsView : ContentPage
    {
        public FavsView()
        {
            InitializeComponent();
            // Other platforms ignore this setting.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
