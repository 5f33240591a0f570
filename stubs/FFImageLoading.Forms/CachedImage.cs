// Stand-in for Xamarin.FFImageLoading.Forms: CachedImage is a plain Xamarin.Forms Image with the
// properties that the app sets. Loading and caching pictures is the renderer's work, not rebuilt.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public int? LoadingDelay { get; set; }
        public bool FadeAnimationEnabled { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public int RetryCount { get; set; }
    }
}

namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        public static void Init()
        {
        }
    }
}
