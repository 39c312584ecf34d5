// Stand-in for the Unity engine: the player loop on a simulated clock (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, Invoke, InvokeRepeating, coroutines and their yields, deferred Destroy) and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class WaitForEndOfFrame { }
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waitUntil;
        internal bool atEndOfFrame, done;

        /// <summary>Runs the routine up to its next yield that must wait.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (waitUntil != null) { if (!waitUntil()) return; waitUntil = null; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                int frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: { float until = Time.time + w.seconds; waitUntil = () => Time.time >= until; return; }
                    case WaitForEndOfFrame _: atEndOfFrame = true; waitUntil = () => EngineLoop.endOfFrame; return;
                    case Coroutine c: waitUntil = () => c.done; return;
                    case WWW www: waitUntil = () => www.isDone; return;
                    case AsyncOperation op: waitUntil = () => op.isDone; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: waitUntil = () => Time.frameCount > frame; return;
                }
            }
        }
        void Finish() { done = true; EngineLoop.coroutines.Remove(this); }
    }

    public class AsyncOperation
    {
        internal bool isDone;
    }

    internal sealed class Invocation
    {
        public MonoBehaviour owner;
        public string method;
        public float due, repeat;
    }

    /// <summary>The frame loop that Unity's player runs; the player stand-in and the tests drive it.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        internal static bool endOfFrame;
        static float fixedTime;
        static string pendingScene;
        static AsyncOperation pendingLoad;

        /// <summary>Seconds of game time in one frame.</summary>
        public static float FrameSeconds = 1f / 30f;
        /// <summary>Runs every frame on the main thread once the frame's Start calls are done, before Update (the player drains the
        /// socket here, so that a script enabled the frame before has had its Start, as in Unity).</summary>
        public static event Action BeforeUpdate;
        /// <summary>Builds the root objects of a scene by name; set by the player.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>The player makes a scene's objects between these: the scripts' Inspector fields are filled at the end,
        /// when the scene's objects of every line are there.</summary>
        public static void BeginSceneObjects() { Inspector.BeginScene(); }
        public static void EndSceneObjects() { Inspector.EndScene(); }

        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        public static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) Walk(r.transform, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) Walk(c, list);
        }

        internal static void Schedule(float delay, Action action) { timers.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        static void Behaviours(GameObject go, List<Behaviour> list, bool activeOnly)
        {
            if (activeOnly && !go.activeSelfFlag) return;
            list.AddRange(go.components.OfType<Behaviour>());
            foreach (Transform c in go.transform.children.ToArray()) Behaviours(c.gameObject, list, true);
        }

        /// <summary>The object became active in the hierarchy: Awake and OnEnable what it holds.</summary>
        internal static void Activate(GameObject go)
        {
            var list = new List<Behaviour>();
            Behaviours(go, list, false);
            foreach (Behaviour b in list)
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.awoken) { b.awoken = true; Messages.Call(b, "Awake"); }
                if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Messages.Call(b, "OnEnable");
            }
        }

        /// <summary>The object left the active hierarchy: OnDisable, and its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            var list = new List<Behaviour>();
            Behaviours(go, list, false);
            foreach (Behaviour b in list)
            {
                coroutines.RemoveAll(c => c.owner == b);
                if (b.awoken && b.enabled && !b.destroyed) Messages.Call(b, "OnDisable");
            }
        }

        internal static void Awaken(Behaviour b)
        {
            b.awoken = true;
            Messages.Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "OnEnable");
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject r in roots.ToArray()) Behaviours(r, list, true);
            return list;
        }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            return pendingLoad = new AsyncOperation();
        }

        /// <summary>The scene data lists every game script the object carries: a GetComponent of another finds none.</summary>
        public static void ListsAllScripts(GameObject go) { go.sceneScripts = true; }

        /// <summary>Unloads the scene's objects (all but DontDestroyOnLoad) and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject r in roots.ToArray()) if (!r.keepOnLoad) r.DestroyNow();
            Application.loadedLevelName = name;
            SceneBuilder?.Invoke(name);
        }

        /// <summary>One frame.</summary>
        public static void Tick()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation op = pendingLoad;
                pendingScene = null;
                LoadScene(name);
                op.isDone = true;
            }
            Time.Advance(FrameSeconds);
            foreach (Behaviour b in ActiveBehaviours())
            {
                if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy || b.started) continue;
                b.started = true;
                Messages.Call(b, "Start");
            }
            BeforeUpdate?.Invoke();
            for (; fixedTime + Time.fixedDeltaTime <= Time.time; fixedTime += Time.fixedDeltaTime)
                foreach (Behaviour b in ActiveBehaviours())
                    if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "FixedUpdate");
            foreach (Behaviour b in ActiveBehaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.time < i.due || !invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
                try { Messages.Invoke(i.owner, i.method); }
                catch (Exception e) { Debug.LogException(e is System.Reflection.TargetInvocationException t ? t.InnerException : e); }
            }
            foreach (var t in timers.ToArray())
                if (Time.time >= t.Key) { timers.Remove(t); t.Value(); }
            foreach (Coroutine c in coroutines.ToArray()) if (!c.atEndOfFrame && coroutines.Contains(c)) c.Step();
            foreach (Behaviour b in ActiveBehaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "LateUpdate");
            endOfFrame = true;
            foreach (Coroutine c in coroutines.ToArray()) if (c.atEndOfFrame && coroutines.Contains(c)) { c.atEndOfFrame = false; c.Step(); }
            endOfFrame = false;
            foreach (Object o in destroyQueue.ToArray()) o.DestroyNow();
            destroyQueue.Clear();
        }

        /// <summary>Forgets every object, timer and scene: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) r.DestroyNow();
            roots.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); timers.Clear();
            pendingScene = null; pendingLoad = null; BeforeUpdate = null; SceneBuilder = null;
            Time.Reset(); fixedTime = 0;
        }
    }
}
