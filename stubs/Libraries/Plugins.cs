// Stand-in for Xam.Plugin.Connectivity and Xam.Plugin.Version: the device's connection, which
// DEVICE_OFFLINE=1 turns off at start and IsConnected switches at run time, and the app's version.
using System;
using System.Reflection;

namespace Plugin.Connectivity
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class Connectivity
    {
        private bool isConnected = !DeviceSettings.StartsOffline;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}

namespace Version.Plugin
{
    /// <summary>The version of the running app package: the entry assembly's.</summary>
    public class VersionImplementation
    {
        public string Version => (Assembly.GetEntryAssembly() ?? typeof(VersionImplementation).Assembly).GetName().Version.ToString(3);
    }

    public static class CrossVersion
    {
        public static VersionImplementation Current { get; } = new VersionImplementation();
    }
}
