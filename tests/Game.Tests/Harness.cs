// Test helpers: the server stand-in in its own process on a free loopback port, and the player started against it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Server : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();
    public readonly string RepliesPath = Path.Combine(Path.GetTempPath(), "replies-" + Guid.NewGuid().ToString("N") + ".json");
    public int Port { get; }

    /// <summary>Starts stubs/GameServer with these replies (REPLIES.json's text).</summary>
    public Server(string replies)
    {
        File.WriteAllText(RepliesPath, replies);
        string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" 0 \"{RepliesPath}\"")
        {
            RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false
        });
        string first = process.StandardOutput.ReadLine();
        Port = int.Parse(first.Substring(first.LastIndexOf(':') + 1));
        new Thread(() =>
        {
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null) lock (lines) lines.Add(line);
        }) { IsBackground = true }.Start();
    }

    public string Address { get { return "127.0.0.1:" + Port; } }
    public void SetReplies(string replies) { File.WriteAllText(RepliesPath, replies); }
    /// <summary>What the server printed up to now (it answers a ping after every line before it, so none is still on the way).</summary>
    public string[] Lines
    {
        get
        {
            int pongs = Count("pong");
            process.StandardInput.WriteLine("ping");
            process.StandardInput.Flush();
            var wait = Stopwatch.StartNew();
            while (Count("pong") == pongs && wait.Elapsed.TotalSeconds < 10) Thread.Sleep(1);
            lock (lines) return lines.Where(l => l != "pong").ToArray();
        }
    }
    int Count(string line) { lock (lines) return lines.Count(l => l == line); }
    /// <summary>The data of each request the server received with that cid.</summary>
    public string[] Received(int cid) { return Lines.Where(l => l.StartsWith("recv " + cid + " ")).Select(l => l.Substring(6 + cid.ToString().Length)).ToArray(); }

    public void Dispose()
    {
        try { process.Kill(true); } catch (Exception) { }
        File.Delete(RepliesPath);
    }
}

public static class Game
{
    /// <summary>A fresh player on fresh data folders, talking to the server, signed in as the account; loads the scene.</summary>
    public static void Start(Server server, string scene, string account = "1001")
    {
        Prepare(server, account);
        Player.Start(scene);
    }

    /// <summary>The settings and fresh data folders, before the player starts.</summary>
    public static void Prepare(Server server, string account = "1001")
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
        Environment.SetEnvironmentVariable("SDK_ACCOUNT", account);
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Path.Combine(dir, "persistent");
        Application.dataPath = Path.Combine(dir, "Data");
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.dataPath);
        EngineLoop.Reset(); // the last test's scene ends (its OnDisable) before the statics are reset
        YZSocket.SocketClient.GetInstance().close();
        Statics.Reset();
    }

    /// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
    public static void Until(Func<bool> condition, string what, float seconds = 10f)
    {
        Assert.True(Player.WaitUntil(condition, seconds), "timed out waiting for " + what + "\n" + Player.Dump());
    }

    /// <summary>A replies file: the login (cid 11000) answered with this user, then these replies ("'CID':[...]", a leading ',' or not);
    /// JSON written with ' for " (see J).</summary>
    public static string Login(string user, string replies = "")
    {
        replies = replies.TrimStart(',');
        return J("{'login':11000,'replies':{'11000':[{'code':1,'user':" + user + "}]" + (replies.Length > 0 ? "," : "") + replies + "}}");
    }

    /// <summary>Logs in on the server and waits for the hall; before runs on the fresh player, before the hall opens.</summary>
    public static Server Hall(Server server, Action before = null)
    {
        Start(server, "login");
        before?.Invoke();
        Until(() => Application.loadedLevelName == "hall", "the hall");
        return server;
    }

    /// <summary>The hall, logged in as this user (JSON) on a server with these replies besides the login's.</summary>
    public static Server Hall(string user, string replies = "", Action before = null) { return Hall(new Server(Login(user, replies)), before); }

    /// <summary>The data of the n-th request of that cid that the server got, once it has got it.</summary>
    public static string Sent(Server server, int cid, int n = 1)
    {
        Until(() => server.Received(cid).Length >= n, "request " + cid);
        return server.Received(cid)[n - 1];
    }

    /// <summary>Asserts the data of the n-th request with that cid (keys in any order), once the server has got it.</summary>
    public static void Request(Server server, int cid, string expected, int n = 1) { SameJson(expected, Sent(server, cid, n)); }

    /// <summary>The hall's shop button, then the tab (the shop opens on the gold).</summary>
    public static void ShopTab(string tab)
    {
        Player.Click("UIRoot/_UIContainer/top/btnShop");
        Player.Click("UIRoot/shop_widget/list_left/" + tab);
    }

    /// <summary>The hall's backpack button, then the tab (the backpack opens on the props).</summary>
    public static void BagTab(string tab)
    {
        Player.Click("UIRoot/_UIContainer/bottom/btnBackpack");
        Player.Click("UIRoot/backpack_widget/list_left/" + tab);
    }

    /// <summary>Asserts that the data is this JSON (written with ' for "), its keys in any order (a request's Hashtable keeps none).</summary>
    public static void SameJson(string expected, string data)
    {
        Assert.True(JToken.DeepEquals(JToken.Parse(J(expected)), JToken.Parse(data)), "expected " + J(expected) + ", got " + data);
    }

    /// <summary>JSON written with ' for ".</summary>
    public static string J(string s) { return s.Replace('\'', '"'); }

    /// <summary>The path that Player.Find takes to this object.</summary>
    public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    public static UILabel Label(string path) { return Player.Find(path)?.GetComponent<UILabel>(); }
    public static string Text(string path) { return Label(path)?.text; }
    public static string Text(Transform t, string path) { return t.Find(path).GetComponent<UILabel>().text; }
    public static bool Shown(string path) { return Player.Find(path)?.activeInHierarchy == true; }
    public static bool Enabled(string path) { return Player.Find(path).GetComponent<UIButton>().isEnabled; }
    public static string Input(string path) { return Player.Find(path).GetComponent<UIInput>().value; }
    /// <summary>The tabs of those names under the path that are on.</summary>
    public static string[] On(string tabs, params string[] names) { return names.Where(n => Player.Find(tabs + n).GetComponent<UIToggle>().value).ToArray(); }

    /// <summary>The active children of a list, in their order.</summary>
    public static Transform[] Items(string list) { return Player.Find(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray(); }

    /// <summary>The texts of the label at that path in each active child of a list (the child's own for ""), of those that have it.</summary>
    public static string[] Texts(string list, string label = "")
    {
        return Items(list).Select(t => Child(t, label)?.GetComponent<UILabel>()).Where(l => l != null).Select(l => l.text).ToArray();
    }

    /// <summary>The child at the path of names, without making it (null when there is none).</summary>
    public static Transform Child(Transform t, string path)
    {
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            if ((t = t?.Cast<Transform>().FirstOrDefault(c => c.name == part)) == null) return null;
        return t;
    }

    /// <summary>Whether the hall's bottom button shows that something waits behind it (it turns).</summary>
    public static bool Lit(string button) { return Player.Find("UIRoot/_UIContainer/bottom/" + button).GetComponent<TweenRotation>().enabled; }

    /// <summary>The tip on show, "" when none.</summary>
    public static string Tip { get { return Shown("UIRoot/TipsWidget/Panel") ? Text("UIRoot/TipsWidget/Panel/widget/text") : ""; } }
    public static void UntilTip(string tip) { Until(() => Tip == tip, "the tip " + tip); }
    /// <summary>Waits for the tip on show to go (the tip box shows one at a time).</summary>
    public static void TipGone() { Until(() => Tip == "", "the tip to go"); }

    /// <summary>A tap on this object, as the player taps.</summary>
    public static void Click(Component c) { Player.Click(c.gameObject); }
}

/// <summary>The game's static state as a fresh process has it: each test's player starts as the program does.</summary>
static class Statics
{
    static List<(System.Reflection.FieldInfo field, object value, bool emptyCollection)> first;

    public static void Reset()
    {
        if (first == null) { first = Take(); return; }
        foreach (var (field, value, empty) in first)
        {
            if (empty) value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            if (!field.IsInitOnly) field.SetValue(null, value);
        }
    }

    static List<(System.Reflection.FieldInfo, object, bool)> Take()
    {
        var list = new List<(System.Reflection.FieldInfo, object, bool)>();
        var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.DeclaredOnly;
        foreach (var asm in new[] { typeof(YZSocket.SocketClient).Assembly, typeof(UILabel).Assembly, typeof(PayCallback.CallbackCenter).Assembly })
            foreach (Type type in asm.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (var field in type.GetFields(flags).Where(f => !f.IsLiteral))
                {
                    object value = field.GetValue(null);
                    bool empty = value is ICollection c && c.Count == 0 && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null;
                    list.Add((field, value, empty));
                }
        return list;
    }
}
