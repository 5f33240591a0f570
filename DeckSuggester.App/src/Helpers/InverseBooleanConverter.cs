/*
 * Negates a boolean for bindings whose target property is itself boolean; only one-way conversion
 * is supported.
 */
using System;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type must be exactly bool, otherwise this throws; a null or non-bool
            // value makes the cast throw.
            if (targetType != typeof(bool)) {
                throw new InvalidOperationException ("The target must be a boolean");
            }

            return !(bool)value;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException ();
        }
    }
}
