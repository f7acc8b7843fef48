/*
 * Provides extension and helper methods for Unity hierarchies, linked lists, delegates and
 * tweeners. The recursive component searches walk a transform and its descendants depth first,
 * starting with the transform itself. The callback helpers tolerate null delegates. The tweener
 * helpers filter the subtree's components by tweenGroup before playing or resetting them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameObjectUtility
{
    public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> collection)
    {
        return new LinkedList<T>(collection);
    }

    public static void AddRange<T>(this LinkedList<T> list, IEnumerable<T> range)
    {
        foreach (T t in range)
        {
            list.AddLast(t);
        }
    }

    public static T[] FindAllComponents<T>(Transform parent) where T : Component
    {
        // The true argument includes inactive objects, and the parent's own components come first.
        return parent.GetComponentsInChildren<T>(true);
    }

    /// <summary>
    /// Pre-order recursion: each transform's components are appended before its children's.
    /// Inactive children are visited too, because the walk goes through childCount and GetChild.
    /// </summary>
    public static void FindAllComponents<T>(Transform parent, LinkedList<T> resList) where T : Component
    {
        T[] res = parent.GetComponents<T>();

        foreach (var element in res)
        {
            resList.AddLast(element);
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            FindAllComponents(parent.GetChild(i), resList);
        }
    }

    public static List<T> FindAllComponents<T, I>(Transform parent) where T : Component where I : Component
    {
        // One scratch list is shared by the whole recursion instead of allocating a new array per
        // transform.
        var cache = new List<T>();
        var res = new List<T>();
        FindAllComponents<T, I>(parent, cache, res);
        return res;
    }

    static void FindAllComponents<T, I>(Transform transf, List<T> cache, List<T> res) where T : Component where I : Component
    {
        if (transf.GetComponent<I>() != null)
        {
            return;
        }

        // Cleared before each fill so only this transform's components are copied into res.
        cache.Clear();

        transf.GetComponents<T>(cache);
        res.AddRange(cache);

        for (int i = 0; i < transf.childCount; i++)
        {
            FindAllComponents<T, I>(transf.GetChild(i), cache, res);
        }
    }

    public static T FindFirstComponent<T>(this Transform parent) where T : Component
    {
        // Searches inactive objects too and returns null when nothing matches. The full array is
        // built before the first element is taken.
        return parent.GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    public static void SetRendererLayerRecursive(this GameObject go, int layer)
    {
        // Only objects that own a Renderer change layer; the rest of the hierarchy keeps its
        // layers.
        var renderers = go.GetComponentsInChildren<Renderer>(true);
        foreach (var r in renderers)
        {
            r.gameObject.layer = layer;
        }
    }

    public static void SafeInvoke<T>(this Action<T> callback, T param)
    {
        if(callback != null)
            callback(param);
    }

    public static void SafeInvoke(this Action callback)
    {
        if(callback != null)
            callback();
    }

    public static void SafeInvokeAndClear<T>(ref Action<T> callback, T param)
    {
        // The field is cleared before the call, so the callback runs at most once and anything it
        // assigns to the field during the call is kept.
        Action<T> callbackTemp = callback;
        callback = null;
        if (callbackTemp != null)
            callbackTemp(param);
    }

    public static void SafeInvokeAndClear(ref Action callback)
    {
        Action callbackTemp = callback;
        callback = null;
        if (callbackTemp != null)
            callbackTemp();
    }

    public static int GetEnumCount<T>()
    {
        return Enum.GetValues(typeof(T)).Length;
    }

    public static void PlayTweeners(GameObject obj, int tweenGroup, bool forward = true, bool reset = false)
    {
        foreach (var tw in obj.GetComponentsInChildren<UITweener>(true))
        {
            if(tw.tweenGroup != tweenGroup)
                continue;
            if (reset)
            {
                // Snaps to the start of the chosen direction, 0 going forward or 1 going backward,
                // before playing.
                tw.tweenFactor = forward ? 0 : 1;
                tw.Sample(forward ? 0 : 1, true);
            }
            tw.Play(forward);
        }
    }

    public static void ResetTweeners(GameObject obj, int tweenGroup, bool forward)
    {
        foreach (var tw in obj.GetComponentsInChildren<UITweener>(true))
        {
            if(tw.tweenGroup != tweenGroup)
                continue;
            tw.tweenFactor = forward ? 0 : 1;
            tw.Sample(forward ? 0 : 1, true);
            // Disabled after sampling so it stays at that start pose.
            tw.enabled = false;
        }
    }

    public static Transform FindChildRecursive(this Transform aParent, string aName)
    {
        // Find checks direct children first. Only then does the search go depth first into each
        // child, returning the first match or null.
        var result = aParent.Find(aName);
        if (result != null)
            return result;

        foreach (Transform child in aParent)
        {
            result = child.FindChildRecursive(aName);
            if (result != null)
                return result;
        }
        return null;
    }
}
