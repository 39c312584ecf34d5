// Stand-in for the Unity engine: the application, its files and prefs, assets (blank placeholders),
// WWW (really fetches its URL), the camera and animator components, and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Where the game's packed files lie (the player's setting).</summary>
        public static string dataPath = Path.Combine(Path.GetTempPath(), "game-player", "Data");
        /// <summary>Where the game writes (the player's setting).</summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-player", "persistent");
        public static string loadedLevelName { get; internal set; } = "";
        public static string version = "1.0";

        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.RequestScene(name); }

        /// <summary>The end of the program, as Unity quits: OnApplicationQuit to the scripts, then the process ends.</summary>
        public static void Quit()
        {
            foreach (GameObject go in EngineLoop.AllObjects()) go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }

    /// <summary>Keys kept in a file under the player's data path.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
    }

    /// <summary>A picture (no pixels: nothing is drawn).</summary>
    public class Texture : Object { }

    /// <summary>A picture made in code; LoadImage takes PNG or JPG bytes (still no pixels).</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }

        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage decodes the image and resizes the texture. This stub only checks
            // the PNG or JPG signature and keeps nothing.
            bool png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpg = data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8;
            return png || jpg;
        }
    }

    /// <summary>No art ships: every asset loads as a blank placeholder named after its path.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (path == null) return null;
            // Unity gives null when no asset lies at the path. This stub makes a blank asset for
            // any non-null path, so a missing asset never comes back as null.
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Split('/').Last();
            return asset;
        }
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Fetches its URL (http, https, file or a plain path) in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data = new byte[0];
        string err;

        readonly string url;
        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://")) Task.Run(Fetch);
            else Read();
        }

        void Read()
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
            done = true;
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage r = await http.GetAsync(url))
                {
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.Message; }
            done = true;
        }

        public bool isDone { get { return done; } }
        /// <summary>
        /// Unity reports partial progress during a download. Here progress jumps straight from 0 to
        /// 1.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text
        {
            get
            {
                if (!done) return "";
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        /// <summary>
        /// Unity builds the texture from the fetched bytes. This stub gives a new blank Texture
        /// whatever was fetched.
        /// </summary>
        public Texture texture { get { return new Texture(); } }
        public void Dispose() { }
    }

    public class Camera : Behaviour
    {
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
    }

    /// <summary>Nothing is animated: Play has nothing to run.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    /// <summary>The call into a Java class on the phone; the platform plugin's stand-in (stubs/Sdk) answers it.</summary>
    public class AndroidJavaClass : IDisposable
    {
        /// <summary>The plugin: class name, method, arguments -> result.</summary>
        public static Func<string, string, object[], object> Plugin;

        static AndroidJavaClass()
        {
            try { RuntimeHelpers.RunModuleConstructor(Assembly.Load("Sdk").ManifestModule.ModuleHandle); }
            catch (Exception) { }
        }

        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        object Send(string method, object[] args)
        {
            if (Plugin == null) throw new InvalidOperationException("no platform plugin for " + className);
            return Plugin(className, method, args ?? new object[0]);
        }
        public void CallStatic(string method, params object[] args) { Send(method, args); }
        public T CallStatic<T>(string method, params object[] args) { return (T)Send(method, args); }
        public void Dispose() { }
    }
}
