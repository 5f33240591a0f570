/*
 * Holds layout sizes for card images and converts a bound Card into the web address of its
 * picture, which an image control can load.
 */
using DeckSuggester.Model;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DeckSuggester.App.Helpers
{
    public class WebCardToImageSourceConverter : IValueConverter
    {
        public static GridLength CardWidthGridLength
        {
            get
            {
                return new GridLength (CardWidth);
            }
        }

        public static double CardWidth
        {
            get
            {
                // A fifth of the screen width, capped at 100, so a 360-wide screen gives 72; the
                // height is the width divided by 0.80, which here is 90.
                return Math.Min (Constants.ScreenWidth / 5, 100);
            }
        }

        public static double CardHeight
        {
            get
            {
                return CardWidth / 0.80;

            }
        }
        public static GridLength SmallCardWidthGridLength
        {
            get
            {
                return new GridLength (SmallCardWidth);
            }
        }

        public static double SmallCardWidth
        {
            get
            {
                // The smaller variant uses a ninth of the width: 360 gives 40 and a height of 50,
                // and SmallCardHeightPlus150Percent doubles that height to 100.
                return Math.Min (Constants.ScreenWidth / 9, 100);
            }
        }

        public static double SmallCardHeight
        {
            get
            {
                return SmallCardWidth / 0.80;

            }
        }


        public static double SmallCardHeightPlus150Percent
        {
            get
            {
                return (SmallCardWidth / 0.80) * 2;
            }
        }
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            var card = value as Card;
            // Ids are padded to two digits, so 7 becomes "07" while 123 is unchanged; a null or
            // non-Card value uses "00".
            var cardID = card == null ? "00" : card.Id.ToString ().PadLeft (2, '0');
            return string.Format ("http://cards.example/assets/cards/{0}.png", cardID);
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException ();
        }
    }
}
