/*
 * Pools shadow objects: SetShadow reuses a deactivated shadow from a stack or creates one under
 * this object, then activates it and has it follow the target, while ReturnShadow deactivates a
 * shadow and stacks it for reuse. Instance points at the last awakened map until that map is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out blob shadows that follow a target over the ground, and takes them back when freed.
/// Without a ShadowPrefab a shadow is an empty object.
/// </summary>
public class ShadowMap : MonoBehaviour
{
    public static ShadowMap Instance { get; private set; }

    public GameObject ShadowPrefab;

    private readonly Stack<Shadow> _freeShadows = new Stack<Shadow>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public GameObject SetShadow(Transform target)
    {
        Shadow shadow = null;
        // Pooled shadows whose objects were destroyed compare equal to null in Unity, so they are
        // dropped until a live one turns up.
        while (shadow == null && _freeShadows.Count != 0)
        {
            shadow = _freeShadows.Pop();
        }

        if (shadow == null)
        {
            var shadowObject = ShadowPrefab != null ? Instantiate(ShadowPrefab) : new GameObject("Shadow");
            shadowObject.transform.parent = transform;
            shadow = shadowObject.GetComponent<Shadow>();
            if (shadow == null)
            {
                shadow = shadowObject.AddComponent<Shadow>();
            }
        }

        shadow.gameObject.SetActive(true);
        shadow.Follow(this, target);
        return shadow.gameObject;
    }

    public void ReturnShadow(Shadow shadow)
    {
        // Returning one shadow twice would stack it twice and later hand it to two targets at
        // once.
        if (shadow == null || _freeShadows.Contains(shadow))
        {
            return;
        }

        shadow.gameObject.SetActive(false);
        _freeShadows.Push(shadow);
    }
}
