// Stand-in for the Unity engine's static services: Application, Time, Screen, Input, Random, Debug,
// PlayerPrefs (kept in a file in persistentDataPath), Resources, Handheld and Android permissions
// (asked once, with a logged line for the device's dialog, and kept in a file in persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum UserAuthorization { WebCam = 1 }

    public static class Application
    {
        // The folder in APP_DATA, read at each call, else one under the user's local data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("APP_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideoContest");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static int targetFrameRate { get; set; } = -1;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            Ask("Authorization asked: ", mode.ToString());
            return new AsyncOperation { isDone = true };
        }

        public static bool HasUserAuthorization(UserAuthorization mode) => EngineHost.Granted.Contains(mode.ToString());

        internal static string GrantsFile => Path.Combine(persistentDataPath, "Permissions.txt");

        // The device's dialog, answered yes: shown the first time only, the grant kept.
        internal static void Ask(string dialog, string permission)
        {
            if (!EngineHost.Granted.Add(permission)) return;
            Debug.Log(dialog + permission);
            File.AppendAllLines(GrantsFile, new[] { permission });
        }
    }

    public static class Time
    {
        public static float time => (float)EngineHost.now;
        internal static float deltaTime => EngineHost.delta;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => EngineHost.keys.Contains(key);
        /// <summary>
        /// True on every frame the key is held, unlike Unity, where GetKeyDown is true only on the
        /// frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => EngineHost.keys.Contains(key);
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run draws the same numbers, whereas Unity seeds its generator
        /// differently on each start.
        /// </summary>
        internal static System.Random generator = new System.Random(0);
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive >= maxExclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message ?? "Null"));

        public static void LogError(object message) => Console.WriteLine("Error: " + (message ?? "Null"));

        // An error of the engine's own (not the app's logging): also kept in EngineHost.Errors.
        internal static void EngineError(string message)
        {
            LogError(message);
            EngineHost.Errors.Add(message);
        }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        // Reloaded whenever APP_DATA points somewhere else.
        static Dictionary<string, object> Values
        {
            get
            {
                if (file != Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")) Load();
                return values;
            }
        }

        internal static void Load()
        {
            file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            values = new Dictionary<string, object>();
            if (!File.Exists(file)) return;
            foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Writes the file on every set, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            File.WriteAllText(file, "{}");
        }
    }

    public static class Resources
    {
        // A file named path.* under dataPath/Resources, as a T named after it.
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (found == null) return null;
            if (typeof(T) == typeof(Texture2D)) return Texture2D.Decode(File.ReadAllBytes(found), Path.GetFileName(found)) as T;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileNameWithoutExtension(found);
            return asset;
        }
    }

    public static class Handheld
    {
        public static void PlayFullScreenMovie(string path) => Debug.Log("Playing full screen movie " + path);
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";

        public static bool HasUserAuthorizedPermission(string permission) => EngineHost.Granted.Contains(permission);
        public static void RequestUserPermission(string permission) => Application.Ask("Permission asked: ", permission);
    }
}
