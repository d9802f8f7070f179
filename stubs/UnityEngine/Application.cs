// Stand-ins for Unity's Application, PlayerPrefs and Debug. Saved data lives in
// Application.persistentDataPath, which the environment variable UNITY_PERSISTENT_DATA_PATH can move
// (the tests point it at a fresh folder). OpenURL prints the address; Quit prints and ends the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>
        /// Fixed here: always LinuxPlayer whatever the machine, and isEditor is always false; Unity
        /// reports where the player actually runs.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "salon-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Where ResManager reads its image files; UNITY_STREAMING_ASSETS_PATH moves it.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static void OpenURL(string url)
        {
            Engine.Print("[url] " + url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.Print("[quit]");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Integer preferences, kept in the file PlayerPrefs.txt of persistentDataPath by Save.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> Ints = new Dictionary<string, int>();
        static bool _loaded;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        public static int GetInt(string key, int defaultValue = 0)
        {
            if (!_loaded) Load();
            int value;
            return Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            if (!_loaded) Load();
            Ints[key] = value;
        }

        public static void Save()
        {
            if (!_loaded) Load();
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Ints) lines.Add("int\t" + pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Load()
        {
            Ints.Clear();
            _loaded = true;
            string path = FilePath;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                int value;
                if (parts.Length == 3 && parts[0] == "int" && int.TryParse(parts[2], out value)) Ints[parts[1]] = value;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("[log] " + message);
        }

        public static void LogError(object message)
        {
            Engine.Print("[error] " + message);
        }
    }
}
