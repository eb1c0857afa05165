// Replacement for NGUI: EventDelegate, a callback that a button, input, slider or tween runs.
// It names its target and method, so a copy made by Instantiate points at the copy's objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;

    [NonSerialized] private Callback callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        callback = call;
        // A method of a MonoBehaviour is also kept by name, as the inspector would keep it.
        if (call != null && call.Target is MonoBehaviour mb)
        {
            target = mb;
            methodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    // Runs the callback, or the target's method of that name (any visibility, no parameters).
    // Nothing runs when the target has been destroyed.
    public void Execute()
    {
        if (callback != null)
        {
            if (callback.Target is MonoBehaviour mb && mb == null)
            {
                return;
            }
            callback();
            return;
        }
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return;
        }
        MethodInfo method = FindMethod(target.GetType(), methodName);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
            return;
        }
        method.Invoke(target, null);
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }

    bool SameAs(EventDelegate other)
    {
        if (callback != null || other.callback != null)
        {
            return callback == other.callback;
        }
        return target == other.target && methodName == other.methodName;
    }

    // Adds the callback unless the list already holds it; returns the list's delegate for it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, new EventDelegate(callback));
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
    {
        foreach (EventDelegate existing in list)
        {
            if (existing.SameAs(del))
            {
                return existing;
            }
        }
        list.Add(del);
        return del;
    }

    // Runs every delegate of the list; a delegate may change the list while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in new List<EventDelegate>(list))
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }
}
