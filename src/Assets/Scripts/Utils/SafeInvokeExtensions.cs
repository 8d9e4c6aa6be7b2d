using System;
using UnityEngine;

// Invokes an event only when it has listeners. With isolate set, each listener runs on its own
// and an exception is logged, so the others still run.
public static class SafeInvokeExtensions
{
    public static void SafeInvoke(this Action action, bool isolate = false)
    {
        if (action == null) return;
        if (!isolate)
        {
            action();
            return;
        }
        foreach (Action listener in action.GetInvocationList())
        {
            try
            {
                listener();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg, bool isolate = false)
    {
        if (action == null) return;
        if (!isolate)
        {
            action(arg);
            return;
        }
        foreach (Action<T> listener in action.GetInvocationList())
        {
            try
            {
                listener(arg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }
}
