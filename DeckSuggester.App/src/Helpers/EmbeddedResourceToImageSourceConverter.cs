/*
 * Turns a bound value into an image loaded from resources embedded in the app assembly. The base
 * class takes a resource name from each subclass, loads it with ImageSource.FromResource and
 * caches it by name in each converter instance. EmbeddedResourceToImageSourceConverter builds
 * names under Assets.Icons from the binding parameter. The like, unlike and favourite converters
 * pick a fixed icon file and hand it to that method.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using DeckSuggester.App.ViewModels;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public abstract class ImageSourceConverterBase : BindableObject, IValueConverter
    {
        /// <summary>
        /// Keyed by full resource name and held per instance, so separate converter instances each
        /// load their own copy.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImageSource> cache = new ConcurrentDictionary<string, ImageSource>();

        protected ImageSourceConverterBase()
        {
            DefaultResolvingType = typeof(ImageSourceConverterBase);
            // Resources are looked up in the assembly that contains this base class.
            DefaultResolvingAssembly = typeof(ImageSourceConverterBase).GetTypeInfo().Assembly;
        }

        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetImageSource(value, parameter);
        }

        protected virtual ImageSource GetImageSource(object value, object parameter)
        {
            string resourceName = GetResourceName(value, parameter);
                                      
            if (!string.IsNullOrWhiteSpace(resourceName))
            {
                ImageSource cachedImage;
                if (this.cache.TryGetValue(resourceName, out cachedImage))
                {
                    return cachedImage;
                }

                // On a cache miss the image is created and its ClassId is set to its resource
                // name. If another thread stored the same name first, TryAdd keeps that entry and
                // this new instance is still returned.
                ImageSource result = ImageSource.FromResource(resourceName, DefaultResolvingAssembly);
                result.ClassId = resourceName;
                this.cache.TryAdd(resourceName, result);
                return result;
            }

            // A blank name gives null, so the bound element shows no image.
            return null;
        }

        protected abstract string GetResourceName(object value, object parameter);

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected Type DefaultResolvingType { get; set; }
        protected Assembly DefaultResolvingAssembly { get; set; }

    }
    public class EmbeddedResourceToImageSourceConverter : ImageSourceConverterBase
    {
        private static string prefix;

        public EmbeddedResourceToImageSourceConverter()
        {
            // The prefix is the simple name of the assembly that holds ImageSourceConverterBase,
            // so an assembly named X with parameter "like.png" resolves to
            // "X.Assets.Icons.like.png".
            prefix = DefaultResolvingType.GetTypeInfo().Assembly.GetName().Name;           
        }

        protected override string GetResourceName(object value, object parameter)
        {
            var imageName = parameter as string;

            if (!string.IsNullOrWhiteSpace(imageName))
            {         
                return string.Format("{0}.Assets.Icons.{1}", prefix, imageName);
            }

            return null;
        }
    }

    public class GoodDeckToImageSourceConverter : EmbeddedResourceToImageSourceConverter
    {
        private const string GoodActive = "like.png";
        private const string GoodInactive = "like_inactive.png";

        protected override string GetResourceName (object value, object parameter)
        {
            // The bound value must be a bool, because null or any other type makes the cast throw.
            // The binding parameter is ignored.
            if ((bool)value) {
                return base.GetResourceName (value, GoodActive);
            } else {
                return base.GetResourceName (value, GoodInactive);
            }
        }
    }
    public class BadDeckToImageSourceConverter : EmbeddedResourceToImageSourceConverter
    {
        private const string BadActive = "unlike.png";
        private const string BadInactive = "unlike_inactive.png";

        protected override string GetResourceName(object value, object parameter)
        {
            if ((bool) value)
            {
                return base.GetResourceName(value, BadActive);
            }
            else
            {
                return base.GetResourceName(value, BadInactive);
            }
        }
    }

    public class FavoriteDeckToImageSourceConverter : EmbeddedResourceToImageSourceConverter
    {
        private const string StarIcon = "heart64.png";
        private const string DisabledStarIcon = "disabledHeart64.png";

        protected override string GetResourceName(object value, object parameter)
        {
            // The value is ignored; state comes from the converter's own BindingContext, and the
            // disabled icon is shown unless that context is a SuggestDeckViewModel.
            var suggestionViewModel = BindingContext as SuggestDeckViewModel;
            if (suggestionViewModel == null || !suggestionViewModel.IsSavingDeckPossible)
            {
                return base.GetResourceName(value, DisabledStarIcon);
            }

            return base.GetResourceName(value, suggestionViewModel.IsCurrentDeckFavorite ? StarIcon : DisabledStarIcon);
        }
    }
}
