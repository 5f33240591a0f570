// Stand-in for Acr.Settings and Acr.DeviceInfo: local settings kept as one JSON object in
// settings.json in the device's app-data folder, and the device's screen width.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Acr.Settings
{
    public interface ISettings
    {
        bool Contains(string key);
        bool Remove(string key);
        void Set(string key, object value);
        T Get<T>(string key, T defaultValue = default(T));
    }

    public static class Settings
    {
        public static ISettings Local { get; } = new FileSettings(Path.Combine(DeviceSettings.AppDataFolder, "settings.json"));
    }

    internal class FileSettings : ISettings
    {
        private readonly string path;
        private readonly JObject values;

        public FileSettings(string path)
        {
            this.path = path;
            values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (values)
            {
                var removed = values.Remove(key);
                Save();
                return removed;
            }
        }

        public void Set(string key, object value)
        {
            lock (values)
            {
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            lock (values)
            {
                return values.TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        private void Save() => File.WriteAllText(path, values.ToString(Formatting.Indented));
    }
}

namespace Acr.DeviceInfo
{
    public class HardwareInfo
    {
        /// <summary>
        /// Reads DEVICE_SCREEN_WIDTH and gives 360 when it is unset or not a number, where
        /// Acr.DeviceInfo reports the width of the device's own screen.
        /// </summary>
        public int ScreenWidth => DeviceSettings.ScreenWidth;
    }

    public static class DeviceInfo
    {
        public static HardwareInfo Hardware { get; } = new HardwareInfo();
    }
}
