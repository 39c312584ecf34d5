// Stand-in for the Unity player's part: the program's start. It loads the first scene and each scene the game's
// Loader asks for (no scene files: it holds each scene's root scripts), runs frames on the simulated clock,
// drains the socket's messages on the main thread, and takes typed commands (shared/DESIGN.md, "The start").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
    /// <summary>Real milliseconds slept after each frame, so that the socket and WWW have time to answer.</summary>
    public static int FrameSleepMs = 3;

    static System.Type GameType(string name)
    {
        System.Type t = System.Type.GetType(name + ", Assembly-CSharp") ?? System.Type.GetType(name + ", UnityEngine")
            ?? System.Type.GetType(name + ", NGUI") ?? typeof(YZSocket.SocketClient).Assembly.GetTypes().FirstOrDefault(x => x.Name == name);
        if (t == null) throw new InvalidOperationException("no script " + name);
        return t;
    }

    /// <summary>Each scene's objects and scripts, read from scenes.txt.</summary>
    static string[][] SceneLines()
    {
        using (var reader = new StreamReader(typeof(Player).Assembly.GetManifestResourceStream("scenes.txt")))
            return reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
    }

    /// <summary>Makes the scene's objects, inactive, adds their scripts, then activates the roots (Awake, OnEnable).</summary>
    static void BuildScene(string scene)
    {
        var roots = new List<GameObject>();
        var clicks = new List<(GameObject, MonoBehaviour, string, string)>();
        var fields = new List<(Component, string, string)>();
        EngineLoop.BeginSceneObjects();
        foreach (string[] words in SceneLines().Where(w => w[0] == scene))
        {
            string[] parts = words[1].Replace("%20", " ").Split('/');
            GameObject root = roots.FirstOrDefault(r => r.name == parts[0]);
            if (root == null)
            {
                root = new GameObject(parts[0]);
                root.SetActive(false);
                roots.Add(root);
            }
            GameObject go = parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
            Component last = null;
            foreach (string word in words.Skip(2))
            {
                if (word == "inactive") { go.SetActive(false); continue; }
                if (word == "listed") { EngineLoop.ListsAllScripts(go); continue; }
                int eq = word.IndexOf('=');
                string on = new[] { "onClick=", "onChange=", "onSubmit=" }.FirstOrDefault(word.StartsWith);
                if (on != null) { clicks.Add((go, last as MonoBehaviour, word.Substring(on.Length), on)); continue; }
                if (eq > 0 && last != null) { fields.Add((last, word.Substring(0, eq), word.Substring(eq + 1))); continue; }
                try { last = go.AddComponent(GameType(word)); }
                catch (InvalidOperationException e) { UnityEngine.Debug.LogError(e.Message); last = null; }
            }
        }
        foreach (var (script, name, value) in fields) SetField(script, name, value, roots); // once every object is made
        EngineLoop.EndSceneObjects();
        foreach (var (button, script, binding, on) in clicks)
        {
            // [PATH.]METHOD[(ARG)]: the script before it on the line, else the nearest one above that has the method (the screen
            // holding the button), or above the object at PATH; a method that takes a GameObject gets ARG's object, else the button
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic;
            int open = binding.IndexOf('('), dot = open < 0 ? binding.LastIndexOf('.') : binding.LastIndexOf('.', open);
            string method = binding.Substring(dot + 1, (open < 0 ? binding.Length : open) - dot - 1);
            string arg = open < 0 ? null : binding.Substring(open + 1, binding.Length - open - 2);
            bool number = int.TryParse(arg, out int value); // METHOD(N): a method that takes an int gets N
            GameObject argument = open < 0 ? button : number ? null : SceneObject(arg, roots);
            MonoBehaviour target = dot < 0 ? script : null;
            for (Transform t = dot < 0 ? button.transform : SceneObject(binding.Substring(0, dot), roots)?.transform; target == null && t != null; t = t.parent)
                target = t.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.GetType().GetMethod(method, any, null, System.Type.EmptyTypes, null) != null
                    || m.GetType().GetMethod(method, any, null, new[] { number ? typeof(int) : typeof(GameObject) }, null) != null);
            if (target == null) { UnityEngine.Debug.LogError("no script above " + button.name + " has " + method); continue; }
            var call = new EventDelegate(target, method);
            if (call.parameters.Length == 1) call.parameters[0] = number ? new EventDelegate.Parameter(value) : new EventDelegate.Parameter(argument, null);
            (on == "onClick=" ? button.GetComponent<UIButton>().onClick : on == "onChange=" ? button.GetComponent<UIInput>().onChange
                : button.GetComponent<UIInput>().onSubmit).Add(call);
        }
        if (roots.Count == 0) UnityEngine.Debug.LogError("no scene " + scene);
        foreach (GameObject root in roots) root.SetActive(true);
    }

    /// <summary>An Inspector value of a script (FIELD=VALUE in scenes.txt).</summary>
    static void SetField(Component script, string name, string value, List<GameObject> roots)
    {
        var field = script.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        if (field == null) { UnityEngine.Debug.LogError("no field " + name + " on " + script.GetType().Name); return; }
        bool list = field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>);
        System.Type element = list ? field.FieldType.GetGenericArguments()[0] : field.FieldType.GetElementType();
        if ((field.FieldType.IsArray || list) && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)))
        {
            // an array of the object's children, by their paths (or of the scene's objects, by their paths from the root)
            string[] paths = value.Split(',');
            Array array = Array.CreateInstance(element, paths.Length);
            for (int i = 0; i < paths.Length; i++)
            {
                GameObject child = roots.Any(r => r.name == paths[i].Split('/')[0]) ? SceneObject(paths[i], roots)
                    : script.transform.Find(paths[i]).gameObject;
                array.SetValue(element == typeof(GameObject) ? (object)child : child.GetComponent(element), i);
            }
            field.SetValue(script, list ? Activator.CreateInstance(field.FieldType, array) : array);
            return;
        }
        if (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType))
        {
            // an object of the scene, by its path from the root
            GameObject target = SceneObject(value, roots);
            if (target == null) { UnityEngine.Debug.LogError("no object " + value + " for " + name); return; }
            field.SetValue(script, field.FieldType == typeof(GameObject) ? (object)target : target.GetComponent(field.FieldType));
            return;
        }
        if (field.FieldType == typeof(string[])) { field.SetValue(script, value.Split(',')); return; }
        field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value)
            : Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>The scene's object at a path from its root (as dump prints it); null when the scene has no such root.</summary>
    static GameObject SceneObject(string path, List<GameObject> roots)
    {
        string[] parts = path.Replace("%20", " ").Split('/');
        GameObject root = roots.FirstOrDefault(r => r.name == parts[0]);
        return root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
    }

    /// <summary>Starts the player: settings, the frame hooks and the first scene.</summary>
    public static void Start(string firstScene = "loading")
    {
        EngineLoop.Reset();
        EngineLoop.SceneBuilder = BuildScene;
        EngineLoop.BeforeUpdate += () => YZSocket.SocketClient.GetInstance().dispatch();
        EngineLoop.LoadScene(firstScene);
        EngineLoop.Tick();
    }

    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameSeconds));
        for (int i = 0; i < frames; i++) { EngineLoop.Tick(); if (FrameSleepMs > 0) Thread.Sleep(FrameSleepMs); }
    }

    /// <summary>Runs frames until the condition holds or the time runs out; true when it held.</summary>
    /// (It gives up only when both the game time and as many real seconds have passed: a loaded machine answers late.)
    public static bool WaitUntil(Func<bool> condition, float seconds = 10f)
    {
        var real = System.Diagnostics.Stopwatch.StartNew();
        for (float t = 0; t < seconds || real.Elapsed.TotalSeconds < seconds; t += EngineLoop.FrameSeconds)
        {
            if (condition()) return true;
            Wait(EngineLoop.FrameSeconds);
        }
        return condition();
    }

    /// <summary>The object at a path of names joined by '/' (active objects first; NAME#N: the Nth of that name, as dump lists
    /// them; %20 is a space in a name); null when there is none.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Replace("%20", " ").Trim('/').Split('/');
        IEnumerable<Transform> level = EngineLoop.Roots.Select(r => r.transform);
        Transform found = null;
        foreach (string step in parts)
        {
            int hash = step.LastIndexOf('#'), nth = 1;
            bool numbered = hash > 0 && int.TryParse(step.Substring(hash + 1), out nth);
            string part = numbered ? step.Substring(0, hash) : step;
            found = level.Where(t => t.name == part).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).Skip(numbered ? nth - 1 : 0).FirstOrDefault();
            if (found == null) return null;
            level = found.Cast<Transform>();
        }
        return found?.gameObject;
    }

    static GameObject Need(string path)
    {
        GameObject go = Find(path);
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }

    /// <summary>What a hall button does: shows the screen with that script (made if the scene has none yet).</summary>
    public static GameObject Open(string typeName)
    {
        System.Type type = GameType(typeName);
        var screen = EngineLoop.AllObjects().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c));
        GameObject go;
        if (screen != null) go = screen.gameObject;
        else
        {
            Transform root = (Find("UIRoot") ?? new GameObject("UIRoot")).transform;
            go = root.Find(type.Name).gameObject;
            go.SetActive(false);
            go.AddComponent(type);
        }
        for (Transform t = go.transform.parent; t != null; t = t.parent) t.gameObject.SetActive(true);
        go.SetActive(true);
        EngineLoop.Tick();
        return go;
    }

    /// <summary>A tap, as NGUI sends it to each of the object's scripts (UIEventListener, UIButton, the game's own):
    /// OnPress(true), a frame later OnPress(false), then OnClick.</summary>
    public static void Click(string path) { Press(Need(path), 0f); }
    public static void Click(GameObject go) { Press(go, 0f); }

    /// <summary>A press held that long (a frame at least), then released as a tap is.</summary>
    public static void Press(string path, float seconds) { Press(Need(path), seconds); }

    /// <summary>A press that stays held while other commands run, until Release.</summary>
    public static void Press(string path)
    {
        Need(path).SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Tick();
    }

    /// <summary>The held press let go, as a tap ends: OnPress(false), then OnClick.</summary>
    public static void Release(string path) { Release(Need(path)); }

    static void Press(GameObject go, float seconds)
    {
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Wait(seconds);
        Release(go);
    }

    static void Release(GameObject go)
    {
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        EngineLoop.Tick();
    }

    /// <summary>The end of the program (Application.Quit).</summary>
    static int Quit()
    {
        Application.Quit();
        return 0;
    }

    /// <summary>Text into the input: it is selected, takes the text, is submitted (as a phone keyboard's Done does), then loses the focus.</summary>
    public static void Type(string path, string text)
    {
        UIInput input = Need(path).GetComponent<UIInput>();
        if (input == null) throw new ArgumentException("no input at " + path);
        UICamera.selectedObject = input.gameObject;
        EngineLoop.Tick();
        input.value = text;
        input.Submit();
        EngineLoop.Tick();
        UICamera.selectedObject = null;
        EngineLoop.Tick();
    }

    /// <summary>The active objects under the path, with what each widget shows.</summary>
    public static string Dump(string path = null)
    {
        var sb = new StringBuilder();
        if (string.IsNullOrEmpty(path)) foreach (GameObject r in EngineLoop.Roots) DumpTree(r.transform, 0, sb);
        else DumpTree(Need(path).transform, 0, sb);
        return sb.ToString();
    }

    static void DumpTree(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (Component c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case UILabel l: sb.Append(" [label \"").Append(l.text).Append("\"]"); break;
                case UISprite s: sb.Append(" [sprite ").Append(s.spriteName).Append(']'); break;
                case UIInput i: sb.Append(" [input \"").Append(i.value).Append("\"]"); break;
                case UIToggle g: sb.Append(g.value ? " [toggle on]" : " [toggle off]"); break;
                case UIButton b: sb.Append(b.isEnabled ? " [button]" : " [button disabled]"); break;
            }
        }
        sb.Append('\n');
        foreach (Transform child in t) DumpTree(child, depth + 1, sb);
    }

    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server") Environment.SetEnvironmentVariable("GAME_SERVER", args[++i]);
            else if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[++i]);
            else if (args[i] == "--pack") Application.dataPath = Path.GetFullPath(args[++i]);
            else if (args[i] == "--account") Environment.SetEnvironmentVariable("SDK_ACCOUNT", args[++i]);
        }
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "open": Open(rest); break;
                    case "click": Click(rest); break;
                    case "type":
                        int cut = rest.IndexOf(' ');
                        Type(cut < 0 ? rest : rest.Substring(0, cut), cut < 0 ? "" : rest.Substring(cut + 1));
                        break;
                    case "press":
                        int held = rest.LastIndexOf(' ');
                        if (held < 0) Press(rest);
                        else Press(rest.Substring(0, held), float.Parse(rest.Substring(held + 1), System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "release": Release(rest); break;
                    case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "dump": Console.Write(Dump(rest)); break;
                    case "quit": return Quit();
                    default: Console.WriteLine("unknown command: " + command); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Console.Out.Flush();
        }
        return Quit();
    }
}
