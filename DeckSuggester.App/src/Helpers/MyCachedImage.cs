/*
 * FFImageLoading image with preset defaults: centred, cached for 30 days, no retries, no fade-in
 * and no loading delay. Properties set in XAML afterwards override them.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class MyCachedImage : CachedImage
    {
        public MyCachedImage()
        {
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            this.CacheDuration = TimeSpan.FromDays(30);
            this.RetryCount = 0;
            this.FadeAnimationEnabled = false;
            this.LoadingDelay = 0;
        }
    }
}
