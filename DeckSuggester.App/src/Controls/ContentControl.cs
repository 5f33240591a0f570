/*
 * Replaces the view's Content whenever ContentTemplate changes, building a new view from the
 * template each time, so the old content is dropped.
 */
using Xamarin.Forms;

namespace DeckSuggester.App.Controls
{
    /// <summary>
    /// Shows the content made from its ContentTemplate; the content shares the control's
    /// BindingContext.
    /// </summary>
    public class ContentControl : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ContentControl), null,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((ContentControl)bindable).Content = (View)(newValue as DataTemplate)?.CreateContent());

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
    }
}
