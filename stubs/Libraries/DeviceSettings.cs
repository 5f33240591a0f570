// The settings of the device stand-ins, read from the environment:
// DEVICE_APP_DATA (the app-data folder), DEVICE_SCREEN_WIDTH, DEVICE_OFFLINE=1 (start offline).
using System;
using System.IO;

internal static class DeviceSettings
{
    public static string AppDataFolder
    {
        get
        {
            var folder = Environment.GetEnvironmentVariable("DEVICE_APP_DATA");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DeckSuggester");
            }

            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public static int ScreenWidth =>
        int.TryParse(Environment.GetEnvironmentVariable("DEVICE_SCREEN_WIDTH"), out var width) ? width : 360;

    public static bool StartsOffline => Environment.GetEnvironmentVariable("DEVICE_OFFLINE") == "1";
}
