/*
 * Keeps a static registry that maps each GameEvent to subscribers and calls them when the event is
 * published. It holds two separate tables. One stores multicast EventHandler delegates that
 * dispatchEvent invokes with an object payload. The other stores a single value of any type per
 * event, set by addEventListener<T> and read back by getEventListener<T>. Only
 * removeEventListener(type) clears both tables.
 */
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// 事件管理类
/// </summary>
public class EventManager{

    public delegate void EventHandler(object data);

    /// <summary>
    /// Each value is a multicast delegate; a key can remain with a null value after its last
    /// handler is removed, which is why dispatch checks for null.
    /// </summary>
    private static Dictionary<GameEvent, EventHandler> eventTypeListeners = new Dictionary<GameEvent, EventHandler>();

    private static Hashtable eventTypeListenersEx = new Hashtable();

    /// <summary>
    /// 订阅事件
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="listenerFunc">Listener func.</param>
    public static void addEventListener(GameEvent type, EventHandler listenerFunc){
        if(!eventTypeListeners.ContainsKey(type)){
            eventTypeListeners[type] = null;
        }

        // Delegate.Combine with a null first argument returns the listener itself; adding the same
        // handler twice makes it run twice per dispatch.
        eventTypeListeners[type] = (EventHandler)Delegate.Combine(eventTypeListeners[type], listenerFunc);
    }


    /// <summary>
    /// 订阅事件(用于回调任意类型)
    /// </summary>
    public static void addEventListener<T>(GameEvent type, T listenerFunc) {
        if (eventTypeListenersEx.ContainsKey(type)) {
            // Replaces rather than combines, so a second registration for the same event discards
            // the first.
            eventTypeListenersEx[type] = listenerFunc;
        }
        else {
            eventTypeListenersEx.Add(type, listenerFunc);
        }
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="listenerFunc">Listener func.</param>
    public static void removeEventListener(GameEvent type, EventHandler listenerFunc){
        if(!eventTypeListeners.ContainsKey(type))return;
        
        // Removes the last matching occurrence; when no handler is left the value becomes null but
        // the key stays.
        eventTypeListeners[type] = (EventHandler)Delegate.Remove(eventTypeListeners[type], listenerFunc);
    }

    /// <summary>
    /// 移除某项的所有订阅
    /// </summary>
    /// <param name="type">Type.</param>
    public static void removeEventListener(GameEvent type){
        if(eventTypeListeners.ContainsKey(type)){
            eventTypeListeners.Remove(type);
        }
        if (eventTypeListenersEx.ContainsKey(type)) {
            eventTypeListenersEx.Remove(type);
        }
    }

    /// <summary>
    /// 发布事件
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="data">Data.</param>
    public static void dispatchEvent(GameEvent type, object data){
        if(eventTypeListeners.ContainsKey(type) && eventTypeListeners[type] != null){
            eventTypeListeners[type](data);
        }
    }

    /// <summary>
    /// 发布无数据的事件
    /// </summary>
    /// <param name="type"></param>
    public static void dispatchEvent(GameEvent type){
        if(eventTypeListeners.ContainsKey(type) && eventTypeListeners[type]!= null){
            eventTypeListeners[type](null);
        }
    }
    /// <summary>
    /// 获取任意类型的订阅.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="type"></param>
    /// <returns></returns>
    public static T getEventListener<T>(GameEvent type) {
        if (eventTypeListenersEx.ContainsKey(type)) {
            // The cast throws InvalidCastException when T differs from the stored type; an absent
            // key yields default(T) instead.
            return (T)eventTypeListenersEx[type];
        }
        return default(T);
    }
}
