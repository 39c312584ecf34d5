// Stand-in for the Unity engine (UnityEngine.dll): the object model the game's scripts call:
// Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, with Unity's life cycle
// and the scene stand-in rules of shared/DESIGN.md ("Scenes without scene files").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && destroyed); }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) EngineLoop.destroyQueue.Add(obj);
            else EngineLoop.Schedule(t, () => Destroy(obj));
        }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>
        /// This stub marks the root of the object's hierarchy to be kept, whereas Unity keeps only
        /// root objects (or components on them) and logs a warning for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)GameObject.Clone(go, null);
            if (original is Component c)
            {
                GameObject copy = GameObject.Clone(c.gameObject, null);
                int index = c.gameObject.components.IndexOf(c);
                return (T)(Object)copy.components[index];
            }
            // Any other Object, such as a ScriptableObject, throws in this stub, whereas Unity's
            // Instantiate copies it.
            throw new ArgumentException("cannot instantiate " + original);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        /// <summary>made by the stand-in for want of scene data: GetComponent adds what is asked for.</summary>
        internal bool madeByStandIn;
        /// <summary>made for a game script's field that the scene did not fill: an existing scene object is preferred to it.</summary>
        internal bool madeByFill;
        /// <summary>held by an Inspector field (a GameObject, or a script made for one): a prefab, whose copies start active;
        /// the copies of the scene's inactive templates stay inactive.</summary>
        internal bool prefab;
        /// <summary>the scene data lists every game script it carries: GetComponent adds no other game script to it.</summary>
        internal bool sceneScripts;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            trans = new Transform();
            trans.Attach(this);
            components.Add(trans);
            EngineLoop.roots.Add(this);
        }

        internal static GameObject Made(string name, Transform parent, bool active)
        {
            var go = new GameObject(name) { madeByStandIn = true, activeSelfFlag = active, prefab = !active };
            if (parent != null) go.transform.SetParentQuiet(parent);
            return go;
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = trans; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
            // Unlike Unity, which leaves a new script's reference fields null, this stub has its
            // Inspector fill each null serialized field, or defer the fill until the scene is
            // complete.
            if (c is MonoBehaviour mb) Inspector.FillOrWait(mb);
            if (c is Behaviour b && activeInHierarchy) EngineLoop.Awaken(b);
            return c;
        }
        internal Component AddComponentQuiet(Type type)
        {
            if (type == typeof(Transform)) return trans;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            return c;
        }

        Component Want(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            // On an object this stub made for lack of scene data, GetComponent adds the asked-for
            // component and returns it, where Unity returns null. A game script is not added when
            // the scene lists the object's scripts.
            if (madeByStandIn && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
                && (Inspector.IsStandIn(type) || !sceneScripts))
                return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)Want(typeof(T)); }
        public Component GetComponent(Type type) { return Want(type); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }
        public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options)
        {
            bool any = Broadcast(this, method, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + method + " has no receiver under " + name);
        }
        static bool Broadcast(GameObject go, string method, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = Messages.Send(go, method, value);
            foreach (Transform child in go.transform.children.ToArray()) any |= Broadcast(child.gameObject, method, value);
            return any;
        }
        public void SendMessageUpwards(string method, object value) { SendMessageUpwards(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string method, object value, SendMessageOptions options)
        {
            bool any = false;
            for (Transform t = trans; t != null; t = t.parent) any |= Messages.Send(t.gameObject, method, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + method + " has no receiver above " + name);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in EngineLoop.roots.ToArray())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.children.FirstOrDefault(c => c.name == parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) EngineLoop.Deactivate(this);
            foreach (Transform child in trans.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            trans.SetParentQuiet(null);
            EngineLoop.roots.Remove(this);
            destroyed = true;
        }

        /// <summary>Instantiate: a copy of the hierarchy with the same component types and serialized field values.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, parent, map, true);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) Inspector.CopyFields(src, (Component)pair.Value, map);
            if (copy.activeInHierarchy) EngineLoop.Activate(copy);
            return copy;
        }
        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, bool top)
        {
            // A top-level copy of a prefab starts active in this stub, whereas Unity copies the
            // original's active state as it is.
            var go = new GameObject(top ? src.name + "(Clone)" : src.name)
            {
                madeByStandIn = src.madeByStandIn,
                sceneScripts = src.sceneScripts,
                activeSelfFlag = (top && src.prefab) || src.activeSelfFlag
            };
            // A top-level copy with no parent given goes under the original's parent in this stub,
            // whereas Unity's Instantiate without a parent leaves the copy at the root.
            if (parent != null) go.transform.SetParentQuiet(parent);
            else if (top && src.transform.parent != null) go.transform.SetParentQuiet(src.transform.parent);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            go.transform.localRotation = src.transform.localRotation;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentQuiet(c.GetType());
            foreach (Transform child in src.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map, false);
            return go;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal virtual void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string method, object value, SendMessageOptions options) { owner.SendMessage(method, value, options); }
        public void BroadcastMessage(string method, object value) { owner.BroadcastMessage(method, value); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options) { owner.BroadcastMessage(method, value, options); }
        public void SendMessageUpwards(string method, object value) { owner.SendMessageUpwards(method, value); }
        public void SendMessageUpwards(string method, object value, SendMessageOptions options) { owner.SendMessageUpwards(method, value, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
            // refuses to destroy a Transform and logs an error.
            if (this is Transform) { owner.DestroyNow(); return; }
            if (this is Behaviour b && b.enabled && owner.activeInHierarchy && b.awoken) Messages.Call(b, "OnDisable");
            if (this is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy");
            owner.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (!awoken || gameObject == null || !gameObject.activeInHierarchy) return;
                Messages.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
    }

    /// <summary>Unity's messages: methods found by name on a script, whatever their access.</summary>
    public static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The script's methods of that name (not generic), the most derived first; NGUI's EventDelegate finds its
        /// target method here too.</summary>
        public static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(All | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethod
                    && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return cache[(type, name)] = list.ToArray();
        }

        /// <summary>Calls the message on one script if it has it; true when it had.</summary>
        internal static bool Call(Component c, string name, object value = null)
        {
            MethodInfo m = Find(c.GetType(), name).Where(x => x.GetParameters().Length <= 1)
                .OrderBy(x => x.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
            if (m == null) return false;
            var args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
            object result;
            try { result = m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (result is IEnumerator routine && c is MonoBehaviour mb) EngineLoop.StartCoroutine(mb, routine);
            return true;
        }

        /// <summary>Invoke's call: the script's method of that name that takes nothing.</summary>
        internal static void Invoke(MonoBehaviour c, string name)
        {
            MethodInfo m = Find(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            // A missing method throws here, whereas Unity logs an error that the method could not
            // be called and goes on.
            if (m == null) throw new MissingMethodException(c.GetType().Name, name);
            m.Invoke(c, new object[0]);
        }

        /// <summary>SendMessage to every script on the object.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, value);
            return any;
        }
    }
}
