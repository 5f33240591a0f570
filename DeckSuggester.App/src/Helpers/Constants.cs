/*
 * Holds shared colors and the deep-link scheme name, and reports the screen width, which comes
 * from an IScreenWidth platform service on Windows platforms and from device hardware info
 * elsewhere.
 */
using DeckSuggester.App.Interfaces;
using Xamarin.Forms;
using Acr.DeviceInfo;

namespace DeckSuggester.App.Helpers
{
    public static class Constants
    {
        public static Color AccentColor = Color.FromHex("#007BFF");
        /// <summary>
        /// Only iOS gets its own disabled color; elsewhere this copies AccentColor, which must stay
        /// declared above because static fields initialize in textual order.
        /// </summary>
        public static Color DisabledAccentColor = Device.RuntimePlatform == Device.iOS ? Color.FromHex("#EEEEEE") : AccentColor;

        public const string DeepLinkSchemaName = "drdecks";

        public static bool IsSmallScreen => ScreenWidth <= 400;

        public static int ScreenWidth
        {
			get
			{
				if (Device.RuntimePlatform == "WinPhone" || Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == "WinRT")
				{
				    return DependencyService.Get<IScreenWidth>().GetWidth();
				}
				return DeviceInfo.Hardware.ScreenWidth;
			}
        }
    }
}
