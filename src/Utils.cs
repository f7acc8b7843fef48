/*
 * Extension helpers for dictionaries, lists and unit state flags, plus coroutines that wait on
 * game clocks other than Unity's Time.
 */
using System.Collections;
using System.Collections.Generic;

public static class Utils
{
    public static List<TV> GetOrCreate<TK, TV>(this Dictionary<TK, List<TV>> dict, TK key, int startCapacity = 4)
    {
        List<TV> res;
        // A missing key gets a new empty list stored under it, so later calls return that same
        // list.
        if(dict.TryGetValue(key, out res))
        {
            return res;
        }

        res = new List<TV>(startCapacity);
        dict[key] = res;
        return res;
    }

    public static TV Get<TK, TV>(this Dictionary<TK, TV> dict, TK key, TV defaultValue)
    {
        TV res;
        // Unlike GetOrCreate, a miss returns defaultValue without changing the dictionary.
        if(dict.TryGetValue(key, out res))
        {
            return res;
        }

        return defaultValue;
    }

    public static void AddUnique<T>(this List<T> list, T element)
    {
        // Runs a linear Contains check using Equals, so the cost grows with list length.
        if(!list.Contains(element))
        {
            list.Add(element);
        }
    }

    public static void RemoveAll<T>(this List<T> list, T element) where T : class
    {
        // Because T is a class, == here compares references, and every occurrence is removed.
        list.RemoveAll((e) => e == element);
    }

    public static IEnumerator WaitForCharacterSeconds(float seconds)
    {
        // Polls once per frame until the character clock reaches the target. With seconds at 0 or
        // below, the loop never runs and the coroutine ends at once. A slowed or stopped clock
        // stretches the wait in real time.
        float targetTime = TimeWarpContoller.Instance.CharacterTime + seconds;
        while (TimeWarpContoller.Instance.CharacterTime < targetTime)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForEnemySeconds(float seconds)
    {
        float targetTime = TimeWarpContoller.Instance.EnemyTime + seconds;
        while (TimeWarpContoller.Instance.EnemyTime < targetTime)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForSpawnerSeconds(float seconds)
    {
        float targetTime = EnemySpawner.Instance.CurrentTime + seconds;
        while (EnemySpawner.Instance.CurrentTime < targetTime)
        {
            yield return null;
        }
    }

    public static bool HasFlag(this Unit.UnitState e, Unit.UnitState other)
    {
        // True only when every bit of other is set in e, so an other of 0 always gives true.
        return (e & other) == other;
    }
}
