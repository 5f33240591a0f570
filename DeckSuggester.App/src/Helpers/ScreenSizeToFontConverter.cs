/*
 * Gives a font size from the screen class alone and ignores the bound value: 16 on small screens,
 * 18 otherwise. Only one-way conversion is supported.
 */
using System;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class ScreenSizeToFontConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Constants.IsSmallScreen ? 16 : 18;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException ();
        }
    }
}
