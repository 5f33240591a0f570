/*
 * Passes the bound value through unchanged in both directions, so a binding can go through a
 * converter without its value being altered.
 */
using System;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class DebugConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
