// Stand-in for the Unity engine: what the scene data would have set in the Inspector
// (shared/DESIGN.md, "Scenes without scene files"), and Instantiate's copy of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Inspector
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsStandIn(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return asm == "UnityEngine" || asm == "NGUI";
        }

        /// <summary>The fields the scene data holds: public or [SerializeField], not readonly, [NonSerialized] or a delegate.</summary>
        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static Transform Child(Transform t, string name)
        {
            return t.children.FirstOrDefault(c => c.name == name);
        }

        /// <summary>The scripts added while a scene's objects are made: their fields are filled once every object of the
        /// scene is there (as the scene file holds them all at once), so that they find the scene's objects.</summary>
        static List<MonoBehaviour> waiting;

        internal static void FillOrWait(MonoBehaviour mb)
        {
            if (waiting != null) waiting.Add(mb);
            else Fill(mb);
        }

        internal static void BeginScene() { waiting = new List<MonoBehaviour>(); }

        internal static void EndScene()
        {
            List<MonoBehaviour> list = waiting;
            waiting = null;
            if (list != null) foreach (MonoBehaviour mb in list) Fill(mb);
        }

        /// <summary>Each null reference field that the Inspector would fill gets an object of the scene.</summary>
        internal static void Fill(MonoBehaviour mb)
        {
            if (IsStandIn(mb.GetType())) return;
            foreach (FieldInfo f in Serialized(mb.GetType()))
            {
                object value = f.GetValue(mb);
                if (value is Array sized) { FillEntries(mb, f.Name, sized); continue; }
                if (value != null && !(value is Object o && o == null)) continue;
                object filled = Make(mb, f.Name, f.FieldType);
                if (filled != null) f.SetValue(mb, filled);
            }
        }

        /// <summary>An array the script makes at its size (new GameObject[5]): each empty entry is an object that the scene
        /// lists under the script's child named after the field, made when the scene has none (as a single field's is).</summary>
        static void FillEntries(MonoBehaviour mb, string name, Array array)
        {
            Type element = array.GetType().GetElementType();
            if (!(element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)) || element.IsAbstract) return;
            Transform holder = null;
            for (int i = 0; i < array.Length; i++)
            {
                object entry = array.GetValue(i);
                if (entry != null && !(entry is Object o && o == null)) continue;
                holder = holder ?? Child(mb.transform, name) ?? GameObject.Made(name, mb.transform, true).transform;
                Transform child = i < holder.childCount ? holder.GetChild(i)
                    : GameObject.Made(name + i, holder, element != typeof(GameObject) && IsStandIn(element)).transform;
                array.SetValue(element == typeof(GameObject) ? (object)child.gameObject
                    : child.gameObject.GetComponent(element) ?? child.gameObject.AddComponent(element), i);
            }
        }

        static object Make(MonoBehaviour mb, string name, Type type)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(GameObject))
            {
                GameObject held = (Child(mb.transform, name) ?? GameObject.Made(name, mb.transform, false).transform).gameObject;
                held.prefab = true;
                return held;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                if (!IsStandIn(type))
                {
                    // the scene's object named after the field under the script, if it carries one; else the scene's one
                    Transform named = Child(mb.transform, name);
                    Component own = named == null ? null : named.gameObject.components.FirstOrDefault(c => type.IsInstanceOfType(c));
                    if (own != null) return own;
                    Component existing = EngineLoop.AllObjects().SelectMany(g => g.components)
                        .Where(c => type.IsInstanceOfType(c) && c != mb).OrderBy(c => c.gameObject.madeByFill ? 1 : 0).FirstOrDefault();
                    if (existing != null) return existing;
                }
                Transform child = Child(mb.transform, name);
                if (child == null)
                {
                    child = GameObject.Made(name, mb.transform, IsStandIn(type)).transform;
                    child.gameObject.madeByFill = !IsStandIn(type);
                }
                return child.gameObject.GetComponent(type) ?? child.gameObject.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type, true);
            if (type.IsArray) return Elements(mb, name, type.GetElementType(), Array.CreateInstance(type.GetElementType(), 0));
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Elements(mb, name, type.GetGenericArguments()[0], (IList)Activator.CreateInstance(type));
            return null;
        }

        /// <summary>An array or list of objects or components: the children of the script's child named after the field
        /// (what the scene lists under it), each as the element type; none when the scene has no such child.</summary>
        static object Elements(MonoBehaviour mb, string name, Type element, IList empty)
        {
            Transform holder = Child(mb.transform, name);
            if (holder == null || !(element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element))) return empty;
            var items = holder.children.Select(c => element == typeof(GameObject) ? (object)c.gameObject
                : c.gameObject.GetComponent(element) ?? c.gameObject.AddComponent(element)).ToList();
            if (empty is Array)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            foreach (object item in items) empty.Add(item);
            return empty;
        }

        /// <summary>Instantiate: serialized values copied; references into the copied hierarchy point at the copy.</summary>
        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialized(src.GetType()))
            {
                object v = f.GetValue(src);
                Type ft = f.FieldType;
                if (v == null || ft.IsValueType || ft == typeof(string)) f.SetValue(dst, v);
                else if (v is Object o) f.SetValue(dst, map.TryGetValue(o, out Object m) ? m : o);
                else if (v is Array arr)
                {
                    Array copy = Array.CreateInstance(ft.GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(Mapped(arr.GetValue(i), map), i);
                    f.SetValue(dst, copy);
                }
                else if (v is IList list && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var copy = (IList)Activator.CreateInstance(ft);
                    foreach (object item in list) copy.Add(Mapped(item, map));
                    f.SetValue(dst, copy);
                }
            }
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>An element of a serialized list: an object of the copied hierarchy is its copy; a plain object (a button's
        /// On Click entry) is copied by value with its references mapped, as Unity serializes it; a delegate is not serialized.</summary>
        static object Mapped(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Delegate) return null;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Mapped(arr.GetValue(i), map), i);
                return copy;
            }
            object clone = memberwiseClone.Invoke(v, null);
            for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(clone, Mapped(f.GetValue(v), map));
            return clone;
        }
    }
}
