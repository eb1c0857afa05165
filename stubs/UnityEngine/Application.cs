// Stand-in for the Unity engine (UnityEngine): Time, Application, Debug, PlayerPrefs, Resources, GUILayout, Cursor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Frames are 0.02 s; the sums are kept in double so that they stay exact enough to compare.
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledValue;
        internal static double levelLoadTime;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)unscaledValue;
        public static float timeSinceLevelLoad => (float)(timeValue - levelLoadTime);

        // True once scaled time has reached t (a small tolerance absorbs float sums).
        internal static bool Reached(double t) => timeValue + 1e-5 >= t;

        internal static void Reset()
        {
            timeValue = unscaledValue = levelLoadTime = 0.0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) => Engine.RequestLevel(name);
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Nothing is evaluated here: the script text is only written to the console, where Unity
        /// would run it as JavaScript in the hosting web page.
        /// </summary>
        public static void ExternalEval(string script) => Console.WriteLine("ExternalEval: " + script);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + (message ?? "Null"));

        // As Unity's console shows it: type, message, stack trace.
        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
            if (exception.StackTrace != null)
            {
                Console.WriteLine(exception.StackTrace);
            }
        }

        /// <summary>
        /// This draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    // Kept in a text file, one "key<TAB>value" a line; every Set writes it through.
    public static class PlayerPrefs
    {
        static string filePath;
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get
            {
                string fromEnv = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                return filePath ?? (string.IsNullOrEmpty(fromEnv) ? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity-game", "playerprefs.txt") : fromEnv);
            }
            set
            {
                filePath = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i] == '\\' && i + 1 < s.Length ? s[++i] : '\0';
                b.Append(c == '\0' ? s[i] : c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, Values.Select(pair => Escape(pair.Key) + "\t" + Escape(pair.Value)));
        }

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Values are stored as untyped text, so GetString returns a number set by SetInt or
        /// SetFloat, and GetInt or GetFloat parse text set by SetString. Unity keeps each key's
        /// type and gives the default for such a read.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string s) ? s : defaultValue;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : defaultValue;
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        // A prefab the host registered under that name, else a TextAsset read from the Resources folder.
        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab = Engine.FindPrefab(path);
            if (prefab != null && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in new[] { ".xml", ".txt", ".json", ".bytes" })
                {
                    string file = Path.Combine(Engine.ResourcesRoot, path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllText(file));
                    }
                }
            }
            // Any other asset type, such as a texture or a sound, gives null here, where Unity
            // loads it from a Resources folder; a text file counts only with one of the four
            // extensions above.
            return null;
        }
    }

    public static class GUILayout
    {
        internal static string clickedCaption;

        /// <summary>
        /// Nothing is laid out or drawn; the text is only collected, unlike Unity, which draws a
        /// label.
        /// </summary>
        public static void Label(string text) => Engine.GUILabels.Add(text);

        // True once after the host clicked that caption.
        public static bool Button(string text)
        {
            bool clicked = clickedCaption != null && clickedCaption == text;
            clickedCaption = clicked ? null : clickedCaption;
            return clicked;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
