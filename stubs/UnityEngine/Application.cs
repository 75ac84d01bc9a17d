// Stands in for UnityEngine.Application, Screen, PlayerPrefs and SystemLanguage. Paths lie under the run folder
// given to Host.Reset (persistent/ and data/, both created); the app is a player build (not the editor) of version
// 1.0.0; the screen is 720x1280 portrait. PlayerPrefs are written through to PlayerPrefs.json in the run folder on
// every change, so a later Host.Reset on the same folder (a second launch) sees them.
// streamingAssetsPath is the StreamingAssets folder beside the program (the build copies the game's shipped files
// there). Leaves out Application.platform, temporaryCachePath, Quit, runInBackground, systemLanguage,
// events, Screen resolution/orientation/dpi, SystemLanguage values but Chinese, and PlayerPrefs' floats, HasKey,
// DeleteKey/DeleteAll and public Save.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6
    }

    public static class Application
    {
        internal static string RunFolder { get; private set; }

        public static string persistentDataPath { get; private set; }

        public static string dataPath { get; private set; }

        public static string streamingAssetsPath => Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");

        public static string version => "1.0.0";

        public static string identifier => "com.example.game";

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        internal static void Place(string runFolder)
        {
            RunFolder = Path.GetFullPath(runFolder);
            persistentDataPath = Path.Combine(RunFolder, "persistent");
            dataPath = Path.Combine(RunFolder, "data");
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(dataPath);
            targetFrameRate = -1;
        }
    }

    public static class Screen
    {
        public static int width => 720;

        public static int height => 1280;
    }

    public static class PlayerPrefs
    {
        // Each value is kept with its kind in front: "i:3", "s:text".
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        private static string PrefsFile => Path.Combine(Application.RunFolder, "PlayerPrefs.json");

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, 'i', out var s) ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's', out var s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, "s:" + value);

        private static void Save() => File.WriteAllText(PrefsFile, JsonSerializer.Serialize(_values));

        internal static void Load()
        {
            _values.Clear();
            if (File.Exists(PrefsFile))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PrefsFile)))
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        private static bool Get(string key, char kind, out string value)
        {
            bool found = _values.TryGetValue(key, out value) && value.Length >= 2 && value[0] == kind;
            value = found ? value.Substring(2) : null;
            return found;
        }

        private static void Set(string key, string value)
        {
            _values[key] = value;
            Save();
        }
    }
}
