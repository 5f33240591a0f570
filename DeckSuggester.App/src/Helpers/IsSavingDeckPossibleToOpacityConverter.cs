/*
 * Sets a control to opacity 0.2 when the bound flag says deck saving is not possible, and leaves
 * it fully opaque otherwise.
 */
using System;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class IsSavingDeckPossibleToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = 1.0;
            var isSavingDeckPossible = false;

            // Works on the value's text, so a bool false and the string "False" both dim the
            // control, while unparsable text stays at 1.0.
            if (bool.TryParse(value.ToString(), out isSavingDeckPossible) && !isSavingDeckPossible)
            {
                result = 0.2;
            }

            return result;

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
