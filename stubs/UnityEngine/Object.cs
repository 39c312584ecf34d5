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
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }

        public int GetInstanceID() { return id; }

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
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) EngineLoop.destroyQueue.Add(obj);
            else EngineLoop.Schedule(t, () => Destroy(obj));
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T clone = Instantiate(original);
            GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
            go.transform.SetParent(parent, false);
            return clone;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Instantiate(original);
            GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
            go.transform.position = position;
            go.transform.rotation = rotation;
            return clone;
        }
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return GameObject.Clone(go, null);
            if (original is Component c)
            {
                GameObject copy = GameObject.Clone(c.gameObject, null);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            throw new ArgumentException("cannot instantiate " + original);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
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
        /// <summary>a loaded asset (Resources.Load), not in the scene.</summary>
        internal bool isAsset;
        /// <summary>held by an Inspector field (a GameObject, or a script made for one): a prefab, whose copies start active;
        /// the copies of the scene's inactive templates stay inactive.</summary>
        internal bool prefab;
        /// <summary>the scene data lists every game script it carries: GetComponent adds no other game script to it.</summary>
        internal bool sceneScripts;
        Transform trans;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            trans = new Transform();
            trans.Attach(this);
            components.Add(trans);
            EngineLoop.roots.Add(this);
            foreach (Type t in types) AddComponent(t);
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
                if (destroyed || isAsset) return false;
                for (Transform t = trans; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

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
        public void SetActiveRecursively(bool value) { SetActive(value); }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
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
            if (madeByStandIn && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
                && (Inspector.IsStandIn(type) || !sceneScripts))
                return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)Want(typeof(T)); }
        public Component GetComponent(Type type) { return Want(type); }
        public Component GetComponent(string typeName)
        {
            return components.FirstOrDefault(c => c.GetType().Name == typeName);
        }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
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
        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                T found = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }
        public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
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
        public void SendMessageUpwards(string method) { SendMessageUpwards(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string method, object value) { SendMessageUpwards(method, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }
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
        public static GameObject FindWithTag(string tag)
        {
            return EngineLoop.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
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
            var go = new GameObject(top ? src.name + "(Clone)" : src.name)
            {
                madeByStandIn = src.madeByStandIn,
                sceneScripts = src.sceneScripts,
                activeSelfFlag = (top && src.prefab) || src.activeSelfFlag,
                tag = src.tag,
                layer = src.layer
            };
            if (parent != null) go.transform.SetParentQuiet(parent);
            else if (top && src.transform.parent != null && !src.isAsset) go.transform.SetParentQuiet(src.transform.parent);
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
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string t) { return owner.tag == t; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string typeName) { return owner.GetComponent(typeName); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public void SendMessage(string method) { owner.SendMessage(method); }
        public void SendMessage(string method, object value) { owner.SendMessage(method, value); }
        public void SendMessage(string method, SendMessageOptions options) { owner.SendMessage(method, options); }
        public void SendMessage(string method, object value, SendMessageOptions options) { owner.SendMessage(method, value, options); }
        public void BroadcastMessage(string method) { owner.BroadcastMessage(method); }
        public void BroadcastMessage(string method, object value) { owner.BroadcastMessage(method, value); }
        public void BroadcastMessage(string method, SendMessageOptions options) { owner.BroadcastMessage(method, options); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options) { owner.BroadcastMessage(method, value, options); }
        public void SendMessageUpwards(string method) { owner.SendMessageUpwards(method); }
        public void SendMessageUpwards(string method, object value) { owner.SendMessageUpwards(method, value); }
        public void SendMessageUpwards(string method, SendMessageOptions options) { owner.SendMessageUpwards(method, options); }
        public void SendMessageUpwards(string method, object value, SendMessageOptions options) { owner.SendMessageUpwards(method, value, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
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
        public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking() { return EngineLoop.invokes.Any(i => i.owner == this); }
        public bool IsInvoking(string methodName) { return EngineLoop.invokes.Any(i => i.owner == this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.Invoke(this, methodName, value == null ? new object[0] : new[] { value });
            return EngineLoop.StartCoroutine(this, (IEnumerator)result, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.coroutines.RemoveAll(c => c.owner == this && c.Holds(routine)); }
        public void StopCoroutine(Coroutine routine) { EngineLoop.coroutines.Remove(routine); }
        public void StopCoroutine(string methodName) { EngineLoop.coroutines.RemoveAll(c => c.owner == this && c.methodName == methodName); }
        public void StopAllCoroutines() { EngineLoop.coroutines.RemoveAll(c => c.owner == this); }
    }

    /// <summary>Unity's messages: methods found by name on a script, whatever their access.</summary>
    public static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(All | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
                    && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return cache[(type, name)] = list.ToArray();
        }

        public static bool Has(Component c, string name) { return Find(c.GetType(), name).Length > 0; }

        /// <summary>Calls the message on one script if it has it; true when it had.</summary>
        public static bool Call(Component c, string name, object value = null)
        {
            MethodInfo m = Find(c.GetType(), name).OrderBy(x => x.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
            if (m == null) return false;
            var args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
            object result;
            try { result = m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (result is IEnumerator routine && c is MonoBehaviour mb) EngineLoop.StartCoroutine(mb, routine, name);
            return true;
        }

        internal static object Invoke(MonoBehaviour c, string name, object[] args)
        {
            MethodInfo m = Find(c.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException(c.GetType().Name, name);
            return m.Invoke(c, args);
        }

        /// <summary>SendMessage to every script on the object.</summary>
        public static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, value);
            return any;
        }
    }
}
