// Replacement for NGUI: EventDelegate, the callback lists that buttons and tweens run (a plain delegate, or a script and a method name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Holds either a plain callback or a script and a method name, and runs it. A named method is
/// looked up with Messages.Find on each run, taking the first match. Its arguments are read from
/// the Parameter objects and converted to the method's parameter types. A callback whose target
/// object has been destroyed is skipped. Equality compares the callback, or else the target and the
/// method name, and Add uses it to avoid duplicates. Execute returns nothing here, while NGUI's
/// reports whether the delegate ran.
/// </summary>
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>An argument for the method: the named field or property of the object, else the object itself (or a value).</summary>
    public class Parameter
    {
        readonly UnityEngine.Object obj;
        readonly string field;
        readonly object val;

        internal Parameter() { }
        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }
        public Parameter(object val) { this.val = val; }

        public object value
        {
            get
            {
                string member = this.field;
                if (obj == null) return val;
                if (string.IsNullOrEmpty(member)) return obj;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                PropertyInfo p = obj.GetType().GetProperty(member, flags);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(obj);
                FieldInfo f = obj.GetType().GetField(member, flags);
                if (f != null) return f.GetValue(obj);
                return obj;
            }
        }
    }

    readonly MonoBehaviour mTarget;
    readonly string mMethodName;
    readonly Parameter[] mParameters;
    readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
        mParameters = new Parameter[0];
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        MethodInfo m = FindMethod();
        int count = m == null ? 0 : m.GetParameters().Length;
        mParameters = new Parameter[count];
        for (int i = 0; i < count; i++) mParameters[i] = new Parameter();
    }

    /// <summary>The arguments for the target method, one a parameter of it.</summary>
    public Parameter[] parameters { get { return mParameters; } }

    MethodInfo FindMethod()
    {
        if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName)) return null;
        return Messages.Find(mTarget.GetType(), mMethodName).FirstOrDefault();
    }

    bool IsValid
    {
        get
        {
            if (mCallback != null) return !(mCallback.Target is UnityEngine.Object o) || o != null;
            return mTarget != null && !string.IsNullOrEmpty(mMethodName);
        }
    }

    /// <summary>Calls the delegate; an exception of the callee goes on to the caller as its own.</summary>
    internal void Execute()
    {
        if (!IsValid) return;
        if (mCallback != null)
        {
            mCallback();
            return;
        }
        MethodInfo m = FindMethod();
        if (m == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
            return;
        }
        ParameterInfo[] infos = m.GetParameters();
        var args = new object[infos.Length];
        for (int i = 0; i < infos.Length; i++)
        {
            object v = i < parameters.Length && parameters[i] != null ? parameters[i].value : null;
            args[i] = Convert(v, infos[i].ParameterType);
        }
        try { m.Invoke(mTarget, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    static object Convert(object v, Type type)
    {
        if (v == null || v is UnityEngine.Object o && o == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(v)) return v;
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (v is GameObject go) return go.GetComponent(type);
            if (v is Component c) return c.GetComponent(type);
        }
        if (type == typeof(GameObject) && v is Component comp) return comp.gameObject;
        if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(v, type);
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>Adds the callback to the list, unless the list holds it already.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        var d = new EventDelegate(callback);
        if (!list.Contains(d)) list.Add(d);
        return d;
    }

    /// <summary>Runs every delegate of the list (a copy of it, so that a callee may change the list).</summary>
    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null) d.Execute();
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        if (!(obj is EventDelegate d)) return false;
        if (mCallback != null || d.mCallback != null) return mCallback != null && mCallback.Equals(d.mCallback);
        return ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
    }

    public override int GetHashCode()
    {
        if (mCallback != null) return mCallback.GetHashCode();
        return (ReferenceEquals(mTarget, null) ? 0 : mTarget.GetHashCode()) ^ (mMethodName ?? "").GetHashCode();
    }
}
