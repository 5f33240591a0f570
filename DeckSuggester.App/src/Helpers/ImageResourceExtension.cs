/*
 * XAML markup extension that turns an icon file name into an embedded-resource ImageSource, using
 * the Assets.Icons naming of EmbeddedResourceToImageSourceConverter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DeckSuggester.App.Helpers
{
    [ContentProperty ("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue (IServiceProvider serviceProvider)
        {
            if (Source == null) {
                return null;
            }

            // Source is passed as the converter parameter, because the resource name is read from
            // there; the value argument goes unused.
            return converter.Convert (null, typeof(ImageSource), Source, System.Globalization.CultureInfo.InvariantCulture);
        }

        private readonly EmbeddedResourceToImageSourceConverter converter =
            new EmbeddedResourceToImageSourceConverter();
    }
}
