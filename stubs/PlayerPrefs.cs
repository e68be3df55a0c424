// Stand-in for UnityEngine.PlayerPrefs: saved key/value preferences, kept in one JSON file.
// The file is PLAYERPREFS_PATH if that is set, else <ApplicationData>/battle-royale/playerprefs.json
// (~/.config on Linux). It is read at the first use and written by Save.

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Example")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    /// <summary>
    /// Keeps the preferences in memory after the first read of the JSON file and writes them back
    /// only in Save, all under one lock. A Set of one type drops the key from the other two
    /// dictionaries, so each key has one value. Unlike Unity, which also writes preferences when
    /// the application quits, changes that never pass through Save are lost at exit.
    /// </summary>
    public static class PlayerPrefs
    {
        // What the file holds: one dictionary per type; a key lives in only one of them.
        private sealed class Store
        {
            public System.Collections.Generic.Dictionary<string, int> ints { get; set; } = new System.Collections.Generic.Dictionary<string, int>();
            public System.Collections.Generic.Dictionary<string, float> floats { get; set; } = new System.Collections.Generic.Dictionary<string, float>();
            public System.Collections.Generic.Dictionary<string, string> strings { get; set; } = new System.Collections.Generic.Dictionary<string, string>();
        }

        private static readonly System.Text.Json.JsonSerializerOptions jsonOptions = new System.Text.Json.JsonSerializerOptions
        {
            WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        private static readonly object gate = new object();
        private static Store store;
        private static string storePath;

        private static string FilePath()
        {
            string path = System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            string config = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            return System.IO.Path.Combine(config, "battle-royale", "playerprefs.json");
        }

        // Loads the file at the first use; a missing or unreadable file gives empty prefs.
        private static Store Current()
        {
            if (store != null)
            {
                return store;
            }
            storePath = FilePath();
            Store loaded = null;
            try
            {
                if (System.IO.File.Exists(storePath))
                {
                    loaded = System.Text.Json.JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(storePath), jsonOptions);
                }
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.Text.Json.JsonException || e is System.UnauthorizedAccessException)
            {
                System.Console.WriteLine("Error: cannot read player prefs " + storePath + ": " + e.Message);
            }
            loaded ??= new Store();
            loaded.ints ??= new System.Collections.Generic.Dictionary<string, int>();
            loaded.floats ??= new System.Collections.Generic.Dictionary<string, float>();
            loaded.strings ??= new System.Collections.Generic.Dictionary<string, string>();
            store = loaded;
            return store;
        }

        // Not Unity's: drops the in-memory prefs, unsaved changes included, so that the next use
        // loads the file again from the (possibly changed) PLAYERPREFS_PATH. For the host and tests.
        internal static void Forget()
        {
            lock (gate)
            {
                store = null;
                storePath = null;
            }
        }

        private static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                return Current().ints.TryGetValue(key, out int value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Store s = Current();
                Remove(s, key);
                s.ints[key] = value;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
            {
                return Current().floats.TryGetValue(key, out float value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (gate)
            {
                Store s = Current();
                Remove(s, key);
                s.floats[key] = value;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                return Current().strings.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Store s = Current();
                Remove(s, key);
                s.strings[key] = value ?? "";
            }
        }

        /// <summary>
        /// Unity's PlayerPrefs also has DeleteKey and DeleteAll; this stub has neither, so a key
        /// once set can be overwritten but not removed.
        /// </summary>
        public static bool HasKey(string key)
        {
            lock (gate)
            {
                Store s = Current();
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        // Writes the prefs to the file (through a temporary file), creating its directory;
        // a failure is printed, as Unity goes on without saving.
        public static void Save()
        {
            lock (gate)
            {
                Store s = Current();
                try
                {
                    string directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(storePath));
                    System.IO.Directory.CreateDirectory(directory);
                    string temporary = storePath + ".tmp";
                    System.IO.File.WriteAllText(temporary, System.Text.Json.JsonSerializer.Serialize(s, jsonOptions));
                    System.IO.File.Move(temporary, storePath, true);
                }
                catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
                {
                    System.Console.WriteLine("Error: cannot save player prefs " + storePath + ": " + e.Message);
                }
            }
        }
    }
}
