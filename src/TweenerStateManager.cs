/*
 * Plays the combat HUD's tween animations by group. On Awake it indexes the UITweeners under the
 * near root and the canvas by their tweenGroup number. SetState and StartTweeners then play whole
 * groups forward or in reverse. Some groups also fire a splash effect or spawn a pooled miss
 * label, which a coroutine returns to the pool after one second. A state can leave a finish action
 * that runs when the next state is set, and this is how leaving pause undoes the pause animations.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using System.Collections;
using System.Linq;

public class TweenerStateManager : MonoBehaviour 
{
    public enum GUIState
    {
        Warming = 0,
        Combat,
        Pause,
        SubbossFight,
    }

    /// <summary>
    /// These values are compared as ints with UITweener.tweenGroup. The implicit members run from 0
    /// to 16 (WinterChillOff), the explicit ones continue at 17 to 20, and PauseScreen stands apart
    /// at 50.
    /// </summary>
    public enum TweenGroup
    {
        NotUsed1 = -1,
        Hud = 0,
        SubbBossFight = 1,
        EnemyCounter,
        Score,
        FlawlessCounterIncrease,
        RightHit,
        HealthBlink,
        LeftHit,
        Skill,
        PlayerHurt,
        PlayerHurtLeft,
        PlayerHurtRight,
        Miss,
        ShowHideHUD,
        FlawlessHit,
        WinterChillOn,
        WinterChillOff,
        PauseScreen = 50,
        TimeWarpLeftEnemy = 17,
        TimeWarpRightEnemy = 18,
        LeftHitCross = 19,
        RightHitCross = 20,
    }

    public enum Splash
    {
        LeftBlue = 0,
        RightBlue,
        BottomYellow,
        Red
    }

    public static TweenerStateManager Instance
    {
        get; private set;
    }

    public GameObject HealthBar;
    public GameObject MissPrefab;
    public UISplash LeftBlueSplash;
    public UISplash RightBlueSplash;
    public UISplash BottomYellowSplash;
    public UISplash RedSplash;

    /// <summary>
    /// Tweeners keyed by group number, built once in InitTweeners; tweeners created later are found
    /// only by a fresh search in GetTweeners.
    /// </summary>
    private readonly Dictionary<int,List<UITweener>> _tweeners = new Dictionary<int, List<UITweener>>();

    /// <summary>
    /// Shared buffer reused by every GetTweeners call.
    /// </summary>
    private List<UITweener> _tweenerCache = new List<UITweener>();

    private UIRoot _uiRoot;
    private Action _prevStateFinishAction;
    private GUIState _currentState;
    private const string MissKey = "Character Miss Label";
    /// <summary>
    /// Miss labels currently out of the pool, so that a level restart can return them early.
    /// </summary>
    private List<GameObject> _misses = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
        _uiRoot = CombatSceneGuiMap.Instance.NearRoot;
        InitTweeners();
    }

    void OnDestroy()
    {
        if(Instance == this)
            Instance = null;
    }
	private void InitTweeners()
	{
	    _tweeners.Clear();
		// The true flag includes inactive objects, so hidden HUD parts are indexed too.
		var tweenersList = new List<UITweener>(_uiRoot.GetComponentsInChildren<UITweener>(true));
	    tweenersList.AddRange(CombatSceneGuiMap.Instance.Canvas.GetComponentsInChildren<UITweener>(true));
		foreach (var t in tweenersList)
		{
			if (_tweeners.ContainsKey(t.tweenGroup))
			{
				_tweeners[t.tweenGroup].Add(t);
			}
			else
			{
				_tweeners.Add(t.tweenGroup, new List<UITweener>{t}) ;
			}
		}
	}

    public void SetState(GUIState action)
    {
        // Assigned before the previous finish action runs, so that action sees the new state:
        // leaving pause for SubbossFight skips replaying ShowHideHUD.
        _currentState = action;
        if (_prevStateFinishAction != null)
        {
            _prevStateFinishAction();
            _prevStateFinishAction = null;
        }

        switch (action)
        {
            case GUIState.Combat:
                StartTweeners(TweenGroup.Hud);
                // Plays the subboss group backward while the HUD group plays forward.
                StartTweeners(TweenGroup.SubbBossFight, true);
                break;
            case GUIState.Pause:
                StartTweeners(TweenGroup.PauseScreen, false, true);
                StartTweeners(TweenGroup.ShowHideHUD, true);
                // Stored instead of run now. It runs at the start of the next SetState call and
                // plays the pause screen backward.
                _prevStateFinishAction = () =>
                {
                    StartTweeners(TweenGroup.PauseScreen, true, true);
                    if (_currentState != GUIState.SubbossFight)
                    {
                        StartTweeners(TweenGroup.ShowHideHUD);
                    }
                };
                break;
            case GUIState.SubbossFight:
                StartTweeners(TweenGroup.Hud, true);
                StartTweeners(TweenGroup.SubbBossFight, false, true);
                // Plays forward only the Hud tweeners under HealthBar, after the whole Hud group
                // was started in reverse above; the last Play call decides their direction.
                StartTweeners(TweenGroup.Hud, false, false, HealthBar);
                // Only the components on HealthBar's parent itself are checked, not those on its
                // children.
                foreach (var comp in HealthBar.transform.parent.GetComponents<UITweener>())
                {
                    if (comp.tweenGroup == (int) TweenGroup.ShowHideHUD)
                    {
                        comp.PlayForward();
                    }
                }
                if (GameModeController.Instance.CurrentGameMode is TimedMode)
                    TimeModeWidget.Instance.GetComponent<UITweener>().PlayForward();
                break;
            case GUIState.Warming:
                break;
        }
    }

    /// <summary>
    /// Uses only the Awake index. Resetting and then disabling leaves each tweener held at its
    /// start.
    /// </summary>
    public void StopTweenersAndResetToBeginning(TweenGroup group)
    {
        if (_tweeners.ContainsKey((int) group))
        {
            List<UITweener> tweeners = _tweeners[(int) group];

            foreach (var tw in tweeners)
            {
                tw.ResetToBeginning();
                tw.enabled = false;
            }
        }
    }

    public void StartTweeners(TweenGroup group, bool reverse = false, bool findNewTweeners = false, GameObject tweenerContainer = null)
    {
        // Enumeration must finish before any other GetTweeners call, because the result reads the
        // shared buffer that the next call clears. The recursive calls below come after the loop.
        var tws = GetTweeners(group, findNewTweeners, tweenerContainer);
        foreach (var tw in tws)
        {
            tw.Play(!reverse);
        }
        switch (group)
        {
            case TweenGroup.LeftHit:
                ShowSplash(Splash.LeftBlue);
                break;
            case TweenGroup.RightHit:
                ShowSplash(Splash.RightBlue);
                break;
            case TweenGroup.PlayerHurt:
                ShowSplash(Splash.Red);
                break;
            case TweenGroup.Skill:
                ShowSplash(Splash.BottomYellow);
                break;
            // The side-specific hurt groups also start the general PlayerHurt group, which in turn
            // shows the red splash.
            case TweenGroup.PlayerHurtLeft:
                StartTweeners(TweenGroup.PlayerHurt);
                break;
            case TweenGroup.PlayerHurtRight:
                StartTweeners(TweenGroup.PlayerHurt);
                break;
            case TweenGroup.Miss:
                PlayMiss();
                break;
        }
    }

    /// <summary>
    /// Chooses one source. With findNewTweeners and no container it searches the near root, the far
    /// root and the canvas. With a container it searches only under that object. Otherwise it uses
    /// the Awake index. The returned query is deferred: destroyed tweeners are filtered out only
    /// when it is enumerated.
    /// </summary>
    public IEnumerable<UITweener> GetTweeners(TweenGroup group, bool findNewTweeners = false, GameObject tweenerContainer = null)
    {
        _tweenerCache.Clear();
        if (tweenerContainer == null && findNewTweeners)
        {
            foreach (var tweener in CombatSceneGuiMap.Instance.NearRoot.GetComponentsInChildren<UITweener>(true))
            {
                if (tweener.tweenGroup == (int) group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
            foreach (var tweener in CombatSceneGuiMap.Instance.FarRoot.GetComponentsInChildren<UITweener>(true))
            {
                if (tweener.tweenGroup == (int)group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
            foreach (var tweener in CombatSceneGuiMap.Instance.Canvas.GetComponentsInChildren<UITweener>(true))
            {
                if (tweener.tweenGroup == (int)group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
        }
        else if (tweenerContainer != null)
        {
            foreach (var tweener in tweenerContainer.GetComponentsInChildren<UITweener>(true))
            {
                if (tweener.tweenGroup == (int) group)
                {
                    _tweenerCache.Add(tweener);
                }
            }
        }
        else if (_tweeners.ContainsKey((int) group))
        {
            List<UITweener> storedTweeners = _tweeners[(int) group];
            _tweenerCache.AddRange(storedTweeners);
        }

        return from tw in _tweenerCache
               where tw != null
               select tw;
    }

    public void OnRestartLevel()
    {
        // Sampling at 0 and then disabling leaves the enemy counter at its start pose.
        foreach (var tw in GetTweeners(TweenGroup.EnemyCounter))            
        {
            tw.tweenFactor = 0f;
            tw.Sample(0f, true);
            tw.enabled = false;
        }
        foreach (GameObject m in _misses)
        {
            if (m != null)
            {
                // Returns the outstanding miss labels. The list is then cleared, so their pending
                // coroutines skip a second free.
                ObjectPool.FreeObject(m);
            }
        }
        _misses.Clear();
    }

    private void ShowSplash(Splash splashType)
    {
        // No splash plays until scripts are prewarmed.
        if (!Global.IsScriptsPrewarmed) return;

        UISplash splash = null;
        switch (splashType)
        {
            case Splash.LeftBlue:
                splash = LeftBlueSplash;
                break;
            case Splash.RightBlue:
                splash = RightBlueSplash;
                break;
            case Splash.BottomYellow:
                splash = BottomYellowSplash;
                break;
            case Splash.Red:
                splash = RedSplash;
                break;
            // Any other value would leave splash null, so the method returns before Play.
            default:
                return;
        }
        splash.Play();
    }

    private void PlayMiss()
    {
        GameObject obj = ObjectPool.GetObjectNGUI(MissKey, CombatSceneGuiMap.Instance.DynamicPanel.gameObject, MissPrefab);
        // Placed at x 0, with y equal to the left hit zone's y plus MissOffestY; for example, a
        // zone y of 120 and an offset of 40 give 160.
        obj.transform.localPosition = new Vector3(0f, CombatSceneGuiMap.Instance.LeftHitZone.transform.localPosition.y + CombatSceneGuiMap.Instance.MissOffestY,0f);
        // Reset on each spawn, so the label starts at zero scale.
        obj.transform.localScale = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        StartCoroutine(FreeMissCoroutine(obj));
    }

    private IEnumerator FreeMissCoroutine(GameObject obj)
    {
        _misses.Add(obj);
        yield return new WaitForSeconds(1f);
        // The Contains check skips objects that OnRestartLevel already freed while this coroutine
        // waited.
        if (obj != null && _misses.Contains(obj))
        {
            ObjectPool.FreeObject(obj);
            _misses.Remove(obj);
        }
    }

    public void OnMiss()
    {
        StartTweeners(TweenGroup.Miss);
    }
}
