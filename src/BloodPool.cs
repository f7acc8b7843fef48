/*
 * Shows a pooled blood-pool sprite under a dead Body and returns it to the object pool once it has
 * faded. Body links itself through Init. While no fade is running, Update calls Disappear as soon
 * as that body is gone, inactive or alive again. Disappear plays the group-1 tweeners and starts a
 * countdown as long as the slowest of them. OnGrabbedFromPool restores the color, scale and
 * tweener states recorded in Awake.
 */
using System.Linq;

using UnityEngine;

public class BloodPool : MonoBehaviour, IAutoDestroyedObject, IObjectPoolElement
{
    /// <summary>
    /// Records whether each tweener was enabled at Awake, so a reused pool gets the same enabled
    /// set back.
    /// </summary>
    struct StartTweenerState
    {
        public UITweener Tweener;
        public bool IsEnabled;
    }

    private Body _unit;
    private bool _isPlayed;

    private Quaternion _rotation;

    private float _disappearTimer;

    private StartTweenerState[] _startTweenerStates;
    private Color _startColor;
    private Vector3 _startScale;
    private SpriteRenderer _renderer;

    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _startTweenerStates = GetComponents<UITweener>()
            .Select(tw => new StartTweenerState { Tweener = tw, IsEnabled = tw.enabled })
            .ToArray();

        _startColor = _renderer.color;
        _startScale = transform.localScale;
    }

    void OnEnable()
    {
        _rotation = Quaternion.Euler(85, 0, 0);
    }

    public void Init(Body unit)
    {
        _unit = unit;
    }

    private bool _isFreed;

    private void Update()
    {
        // Applied again every frame, so the sprite keeps the fixed 85 degree tilt set in OnEnable.
        transform.rotation = _rotation;

        if (_disappearTimer == 0f) // Тимер появится только после того как появится эффект исчезновения, пока неактивен проверяем, не ожил ли труп
        {
            if (_unit == null || !_unit.gameObject.activeInHierarchy || !_unit.IsDead)
                Disappear();
        }
        else if (!_isFreed)
        {
            _disappearTimer -= TimeWarpContoller.Instance.ParticleDeltaTime;

            if (_disappearTimer <= 0)
            {
                ObjectPool.FreeObject(gameObject);
                _isFreed = true;
            }
        }
    }

    public void Free()
    {
        _unit = null;
    }

    public void Disappear()
    {
        if (_isPlayed)
            return;
        _isPlayed = true;

        var tweeners = GetComponents<UITweener>().Where(t => t.tweenGroup == 1).ToList();
        // The countdown covers the slowest tweener: delays 0 and 0.2 with durations 1 and 0.5 give
        // max(1, 0.7), which is 1 second.
        float maxTime = tweeners.Count == 0 ? 0 : tweeners.Max(t => t.delay + t.duration);
        foreach (var t in tweeners)
            t.PlayForward();
        _disappearTimer = maxTime;
    }

    public void OnStoringInPool()
    {
    }

    public void OnGrabbedFromPool()
    {
        _isPlayed = false;
        _isFreed = false;
        _disappearTimer = 0;
        _renderer.color = _startColor;
        transform.localScale = _startScale;

        foreach (StartTweenerState s in _startTweenerStates)
        {
            s.Tweener.ResetToBeginning();

            s.Tweener.enabled = s.IsEnabled;
        }

        // Overrides the color set above, so a reused pool starts fully transparent in its start
        // tint.
        _renderer.color = _startColor.WithA(0);
    }

    public void OnUninitializedObjectCreated()
    {
    }
}
