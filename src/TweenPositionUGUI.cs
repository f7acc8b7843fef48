/*
 * Moves a RectTransform between two positions for the tween system. The value property reads and
 * writes either the world position or the anchored position. OnUpdate blends from and to by the
 * tween factor. The static Begin helpers take the current position as the start and the given
 * position as the target.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[AddComponentMenu("NGUI/Tween/Tween Position UGUI")]
public class TweenPositionUGUI : UITweener
{
    public Vector3 from;
    public Vector3 to;

    [HideInInspector]
    public bool worldSpace;
    RectTransform mTrans;

    /// <summary>
    /// Fetched on first use and then reused; every read and write of value goes through it.
    /// </summary>
    public RectTransform cachedTransform { get { if (mTrans == null) mTrans = GetComponent<RectTransform>(); return mTrans; } }

    [Obsolete("Use 'value' instead")]
    public Vector3 position { get { return this.value; } set { this.value = value; } }

    public Vector3 value
    {
        get
        {
            // In anchored mode only x and y are kept: z reads back as 0 and is dropped on write.
            return worldSpace ? cachedTransform.position : (Vector3)cachedTransform.anchoredPosition;
        }
        set
        {
            if (worldSpace)
            {
                cachedTransform.position = value;
            }
            else
            {
                cachedTransform.anchoredPosition = value;
            }
                
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Linear blend: factor 0.25 from (0,0,0) to (100,0,0) gives (25,0,0).
        value = from * (1f - factor) + to * factor;
    }

    static public TweenPositionUGUI Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPositionUGUI comp = Begin<TweenPositionUGUI>(go, duration);
        comp.from = comp.value;
        comp.to = pos;

        // A zero or negative duration jumps straight to the target and disables the tweener.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }


    static public TweenPositionUGUI Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPositionUGUI comp = Begin<TweenPositionUGUI>(go, duration);
        // Set before value is read, so the start position is taken in the same space the tween
        // will write to.
        comp.worldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }


    [ContextMenu("Set 'From' to current value")]
    public override void SetStartToCurrentValue() { from = value; }

    [ContextMenu("Set 'To' to current value")]
    public override void SetEndToCurrentValue() { to = value; }

    [ContextMenu("Assume value of 'From'")]
    void SetCurrentValueToStart() { value = from; }

    [ContextMenu("Assume value of 'To'")]
    void SetCurrentValueToEnd() { value = to; }
}
