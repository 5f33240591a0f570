using DeckSuggester.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeckSuggester.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuggesterView : ContentPage
    {
        public SuggesterView()
        {
            InitializeComponent();

            // The floating toolbar shows once the inline buttons have scrolled out of view.
            Scroll.Scrolled += (sender, args) =>
            {
                if (BindingContext is SuggestDeckViewModel viewModel)
                    viewModel.ScrollY = args.ScrollY;
            };
            InlineButtons.SizeChanged += (sender, args) =>
            {
                if (BindingContext is SuggestDeckViewModel viewModel)
                {
                    viewModel.ButtonY = InlineButtons.Y;
                    viewModel.ButtonHeight = InlineButtons.Height;
                }
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The favourite icon converter reads the view model from its own BindingContext.
            ((BindableObject)Resources["FavoriteDeckToImageSourceConverter"]).BindingContext = BindingContext;
        }
    }
}
