/*
 * Maps a bound value to an opacity, so that a false value makes the element nearly invisible while
 * it keeps its place in the layout.
 */
using System;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = 1.0;
            var correctValue = false;

            // Only a value whose text parses as false lowers the opacity; true and unparsable
            // values stay at 1.0.
            if (bool.TryParse(value.ToString(), out correctValue) && !correctValue)
            {
                result = 0.01;
            }

            return result;
        }


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
