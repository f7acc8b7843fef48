/*
 * A pooled UI widget that floats above an enemy or projectile and shows one arrow image per action
 * the enemy still has, plus a count text. Init binds it to a parent, resets its tweeners and
 * builds the arrows. Each Update then checks that the parent is still alive and still owns this
 * widget, tracks the parent's screen x, and updates visibility. OnEnemyInteract animates away the
 * arrow for the action just used, and self-frees once none are left. Arrows are pooled objects
 * under a grid: _hitHints holds those still shown, and _destroyList holds those animating out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHitHint : MonoBehaviour, IInteractiveObjectListener, IObjectPoolElement
{
	// Set in inspector
	public UITweener OuterTweener;
	/// <summary>
	/// Played each time the parent is hurt.
	/// </summary>
	public UITweener HitTweener;
    /// <summary>
    /// Played when the widget is freed; FreeCoroutine waits for them to finish, then resets and
    /// disables them.
    /// </summary>
    public List<UITweener> DeathTweeners;
	public float HeightAdd = 4f; // отступ над врагом в мировых координатах

	private List<Image> _hitHints = new List<Image>();	// список спрайтов страйков
    private UIGrid _hintGrid;
	private Text _hitCount;
	private Camera _camera;
    private Image _mainSprite;
    private RectTransform _innerWidget;	// мувающийся виджет
	private RectTransform _outerWidget;	// основной (растягивающийся) виджет
	private CanvasGroup _innerCanvasGroup;

	// set from inspector
	public GameObject LeftHitHintPrefab;
	public GameObject RightHitHintPrefab;

	/// <summary>
	/// Requested visibility; actual alpha can still be forced to zero by the Alpha setter.
	/// </summary>
	private bool _isVisible = true;
	private bool _isBeingDestroyed;
    /// <summary>
    /// Stays true once the parent has been the current boss during a boss fight, which keeps the
    /// widget hidden until the next Reset.
    /// </summary>
    private bool _wasCurrentBoss;
	private bool _isFirstUpdate = true;
	
	private TweenerData[] _tweeners; // список твинов, которые контролирует класс
	/// <summary>
	/// Extra width of one arrow prefab over the outer widget, added to every arrow's width in
	/// UpdateWidth.
	/// </summary>
	private float _hitHintSizeAdd;
	/// <summary>
	/// Makes the Alpha setter write zero whatever value it gets.
	/// </summary>
	private bool _forceInvisible;
    /// <summary>
    /// Set when taken from the pool; the next Update schedules RefreshSizeCoroutine.
    /// </summary>
    private bool _refreshSize;
    /// <summary>
    /// Blocks Free from starting another FreeCoroutine after the widget has been returned to the
    /// pool.
    /// </summary>
    private bool _isFreed;
    private List<GameObject> _destroyList = new List<GameObject>(); // список GameObject со спрайтами сбитых хинтов

    /// <summary>
    /// Reused buffer for GetComponents so FreeHintInstant does not allocate a list on every call.
    /// </summary>
    private List<UITweener> _tempTweeners = new List<UITweener>();

    public ISceneObject Parent { get; private set; }

    public bool IsVisible
    {
        get { return _isVisible; }
        set
        {
			_isVisible = value;
			// The Alpha setter may still write zero, so _isVisible can be true while nothing is
			// drawn.
			Alpha = value ? 1 : 0;
        }
    }

	public float Alpha
	{
		get { return _innerCanvasGroup.alpha; }
		set
		{
			// Alpha stays zero until scripts are prewarmed or while the widget is forced
			// invisible.
			_innerCanvasGroup.alpha = !_forceInvisible && Global.IsScriptsPrewarmed ? value : 0f;
		}
	}
	private void Awake()
	{
		_outerWidget = this.transform.GetComponent<RectTransform>();
		_innerWidget = this.transform.FindChild("HitHintBackground").GetComponent<RectTransform>();
		_innerCanvasGroup = _innerWidget.GetComponent<CanvasGroup>();

		// Records each child tweener's enabled state as set up in the prefab, so Reset can restore
		// it on every reuse.
		_tweeners = GetComponentsInChildren<UITweener>(true)
			.Select(tw => new TweenerData() { Tweener = tw, IsEnabled = tw.enabled })
			.ToArray();

		var gridTransform = _innerWidget.transform.Find("Grid");
		_hintGrid = gridTransform.GetComponent<UIGrid>();
		
		var textTransform = _innerWidget.transform.FindChild("HitCountText");
		_hitCount = textTransform.GetComponent<Text>();

		// Example: with an arrow prefab 60 wide and this widget 40 wide, the value is 20, so a
		// 100-wide widget gets 120-wide arrows.
		_hitHintSizeAdd = LeftHitHintPrefab.GetComponent<RectTransform>().sizeDelta.x - GetComponent<RectTransform>().sizeDelta.x;

		_mainSprite = _innerWidget.GetComponent<Image>();

		// Returns to the pool any arrows already sitting under the grid in the prefab.
		var children = _hintGrid.GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			FreeHintInstant(children[i].gameObject);
		}
	}

	/// <summary>
	/// Stopping coroutines keeps a pending FreeHintAnimatedCoroutine or FreeCoroutine from acting
	/// on the widget while it sits in the pool.
	/// </summary>
	public void OnStoringInPool()
    {
        CombatSceneGuiMap.Instance.RemoveFromHiden(gameObject);
        StopAllCoroutines();
        _isFreed = true;
		_isBeingDestroyed = false;
    }

    public void OnGrabbedFromPool()
    {
		// Copies the global hide flag at grab time; it is cleared again only on a later grab.
		_forceInvisible = Global.Instance.HideHitHints;
        _refreshSize = true;
        _isFreed = false;
    }

    public void OnUninitializedObjectCreated()
    {
    }

	private void OnEnable()
	{
		InteractiveObjectListener.AddInteractiveObjectListener(this);
	}

	private void OnDisable()
	{
		InteractiveObjectListener.RemoveInteractiveObjectListener(this);
	}

    private IEnumerator RefreshSizeCoroutine()
    {
        // Waits one frame before recomputing width and height and asking the grid to lay out
        // again.
        yield return null;
        UpdateWidth();
        UpdateHeight();
        _hintGrid.repositionNow = true;
    }

	private void Update()
	{
		var parent = Parent as MonoBehaviour;
		// Frees with the death animation once the parent is gone, disabled or dead, or has
		// switched to another hint widget. Free and FreeCoroutine guard against starting a second
		// free on later frames.
		if(null == parent || !parent.isActiveAndEnabled || Parent.IsDead || Parent.HitHint != this)
		{
			Free(false);
			return;
		}

        if (_refreshSize)
        {
            _refreshSize = false;
            StartCoroutine(RefreshSizeCoroutine());
        }

        UpdatePosition();
        UpdateVisibility();
    }

    // public

    public void Init(ISceneObject parent, Camera worldCamera)
    {
        // Reset clears Parent, so the parent must be assigned after it and not before.
        _camera = worldCamera;
        Reset();
        
		Parent = parent;
        // Registers this widget with the parent; from then on Update frees it as soon as the
        // parent's HitHint is something else.
        Parent.SetEnemyHitHints(this);
        ResetHitHints();
        UpdatePosition();
    }

    // private

    private void Reset()
    {
		// Puts every tweener back to its start and its recorded enabled state.
		foreach (var tweenerData in _tweeners)
		{
			if (null == tweenerData.Tweener) continue;
			tweenerData.Tweener.ResetToBeginning();
			tweenerData.Tweener.enabled = tweenerData.IsEnabled;
		}
        FreeAllHints();
        Parent = null;
        _wasCurrentBoss = false;
		_isFirstUpdate = true;

		var currentBossMode = GameModeController.Instance.CurrentGameMode as BossMode;
		// When not hidden, _isVisible is set to true but alpha to zero, so the widget starts
		// transparent until UpdateVisibility's first pass applies IsVisible.
		if ((null != currentBossMode && currentBossMode.Profile.HideHitHints) || Global.Instance.HideHitHints)
		{
			IsVisible = false;
		}
		else
		{
			_isVisible = true;
			Alpha = 0f;
		}
    }

	private void ResetHitHints()
	{
		var children = _hintGrid.GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			FreeHintInstant(children[i].gameObject);
		}
		var unit = Parent as Enemy;
		var projectile = Parent as Projectile;
		// Subbosses get only the "B" text and no arrows; an enemy that is neither an Enemy nor a
		// Projectile gets an error log and no arrows.
		if (null != unit)
		{
			if (unit.IsSubboss)
			{
				InitBossHints();
			}
			else
			{
				InitMobHints();
			}
		}
		else if (null != projectile)
		{
			InitProjectileHints();
		}
		else
		{
			Debug.LogError("Can not initialize hit hint for " + Parent, this);
		}
        UpdateHeight();
	}

	private void InitMobHints()
	{
		var parentUnit = (Enemy)Parent;

        UnitBase.Side side = Global.Instance.Character.GetOrientationTo(Parent);
		var actions = parentUnit.Actions;
		// Creates one arrow per remaining action, starting at CurrentActionIdx. A flip action
		// flips the side after its own arrow is made. For example, actions [Strike, Flip, Strike]
		// from Left give Left, Left, Right.
		for (int i = parentUnit.CurrentActionIdx; i < parentUnit.Actions.Count; i++)
		{
            var target = CreateHint(side);
            var img = target.GetComponent<Image>();

			if(parentUnit.Actions[i] is EnemyActionFlip)
			{
                side = Unit.InvertSide(side);
			}

			_hitHints.Add(img);
		}
		_hitCount.text = actions.Count.ToString();
        _hintGrid.Reposition();
		// After Reverse, the last element is the arrow for the current action. OnEnemyInteract and
		// UpdatePosition both read it from the end.
		_hitHints.Reverse();

        UpdateWidth();
        UpdateHeight();
	}

	private void InitProjectileHints()
	{
        UnitBase.Side side = Global.Instance.Character.GetOrientationTo(Parent);
        var target = CreateHint(side);
		_hitCount.text = "1";
        _hintGrid.Reposition();
        _hitHints.Add(target.GetComponent<Image>());
        UpdateHeight();
	}

	private GameObject CreateHint(UnitBase.Side side)
    {
        var prefab = (side == UnitBase.Side.Left ? LeftHitHintPrefab : RightHitHintPrefab);
        var prefabName = prefab.ToString();
        // Pooled by prefab name; scale and position are reset because a reused object keeps its
        // old transform.
        var go = ObjectPool.GetObject(prefabName, _hintGrid.transform, prefab, null);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        return go;
    }

	private void InitBossHints()
	{
		_hitCount.text = "B";
	}

	private void UpdateVisibility()
	{
		if (Parent == null || Parent.IsDead)
		{
			if (IsVisible)
			{
                IsVisible = false;
			}
			return;
		}

        // The first pass re-applies _isVisible through the setter, which lifts the zero alpha that
        // Reset left.
        if (_isFirstUpdate)
        {
            _isFirstUpdate = false;
            IsVisible = _isVisible;
        }

		var currentBossMode = GameModeController.Instance.CurrentGameMode as BossMode;
		var currentUnit = Parent as Enemy;
		// In boss mode a boss-type parent keeps whatever visibility it already has.
		if(null != currentBossMode && null != currentUnit && currentUnit.Type == Unit.UnitType.Boss) {
			return;
		}

		if (Global.Instance.IsBossFight &&
			Global.Instance.CurrentBoss == Parent)
		{
			_wasCurrentBoss = true;
		}

		// The hint is shown only in the Combat camera mode, when hints aren't globally hidden, and if the
		// parent never was the current boss.
		IsVisible = !Global.Instance.HideHitHints &&
		            CombatCamera.Instance.CurrentMode == CombatCamera.CameraMode.Combat &&
		            !_wasCurrentBoss;
	}

	// задает позицию подсказке в зависимости от координат врага
	private void UpdatePosition() {
        // Skipped while freeing so a freed widget stays where it was.
        if(_isBeingDestroyed || Parent == null || Parent.IsDestroyed) return;

		Vector3 enemyPosition = Parent.Pos;
		var enemyPositionOnScreen = _camera.WorldToScreenPoint(enemyPosition);

		float currentScale = CombatSceneGuiMap.Instance.UnityScale;
		Vector2 sizeDelta = _outerWidget.sizeDelta;

		var newPos = _outerWidget.transform.localPosition;
		// x is the parent's screen x measured from the screen center and scaled to the canvas. y
		// is fixed from the left hit zone plus an offset, so every hint sits on the same row.
		newPos.x = currentScale * (enemyPositionOnScreen.x - Screen.width / 2f);
		newPos.y = (currentScale / CombatSceneGuiMap.Instance.NGUIScale) * CombatSceneGuiMap.Instance.LeftHitZone.transform.localPosition.y + CombatSceneGuiMap.Instance.EnemyHitHintOffestY;
		_outerWidget.transform.localPosition = newPos;

		var character = Global.Instance.Character;
		// Gap from the hero to the parent's collider edge. For example, hero x 0, enemy x 5 and
		// radius 1 give 4, which is in range if the hero's full hit range is at least 4.
		var distanceToEdge = Mathf.Abs(character.Pos.x - Parent.Pos.x) - Parent.ColliderRadius;
        bool isInHitRange = distanceToEdge <= character.GetFullHitRange(character.Orientation);
		bool isInFlawlessZone = character.IsObjectInFlawlessZone(Parent);

		bool isInChainingZone = false;
		if (isInHitRange)
		{
			// Finds the non-destroyed chaining target on the parent's side with the smallest x
			// distance to the hero. The parent counts as chaining only if it is that target.
			var chainingObjects = character.GetOrientationTo(Parent) == UnitBase.Side.Left ? character.LeftChainingTargets : character.RightChainingTargets;
			
			IInteractiveObject chainingUnit = null;
			float currentX = 10000f;
			float minDistance = float.MaxValue;

			float heroX = character.transform.position.x;

			foreach (IInteractiveObject obj in chainingObjects)
			{
				if (obj.IsDestroyed)
				{
					continue;
				}

				if (chainingUnit != null)
				{
					if (Mathf.Abs(heroX - obj.Pos.x) >= minDistance)
					{
						continue;
					}
				}

				chainingUnit = obj;
				currentX = obj.Pos.x;
				minDistance = Mathf.Abs(heroX - currentX);
			}

			if ((object)chainingUnit == Parent)
			{
				isInChainingZone = true;
			}
		}

        if(_hitHints.Count != 0)
        {
			var profile = Global.Instance.CombatSceneGuiProfile;
			var hint = _hitHints[_hitHints.Count - 1];
	        // The arrow's side is read back from which sprite it currently shows.
	        bool isLeft = hint.sprite == profile.LeftFlawlessHitHintSprite || hint.sprite == profile.LeftNormalHitHintSprite;
	        if (isInHitRange)
	        {
    			OuterTweener.PlayForward();
	        }
	        else
	        {
		        // Outside hit range the outer widget is snapped back to unit scale rather than
		        // tweened back.
		        _outerWidget.transform.localScale = Vector3.one;
	        }

	        if (isInChainingZone)
	        {
                // Only the current action's arrow switches between flawless and normal sprites.
                hint.sprite = isLeft ? profile.LeftFlawlessHitHintSprite : profile.RightFlawlessHitHintSprite;
	        }
	        else
	        {
		        hint.sprite = isLeft ? profile.LeftNormalHitHintSprite : profile.RightNormalHitHintSprite;
	        }
        }
    }

	// задает высоту подсказки в мировых координатах в зависимости от числа страйков
	private void UpdateHeight()
	{
		// Arrows being animated out have been moved off the grid, so they are not counted here.
		int count = _hintGrid.transform.childCount;
		// Example: with the grid at y -10, 3 arrows, cell height 20 and HeightAdd 4, the height is
		// 10 + 60 + 4 = 74.
		float height = -_hintGrid.transform.localPosition.y + count * _hintGrid.cellHeight + HeightAdd;
		Vector2 sizeDelta = _outerWidget.sizeDelta;
		sizeDelta.y = height;
        _outerWidget.sizeDelta = sizeDelta;
	}

	// задает ширину подсказки в мировых координатах в зависимости от хитбокса врага
	private void UpdateWidth()
    {
        var nguiCanvasSize = CombatSceneGuiMap.Instance.Canvas.GetComponent<RectTransform>().sizeDelta;

        // ширина подсказки в экранных координатах
        float virtualWidth = 2 * Parent.ColliderRadius / CombatCamera.Instance.SceneWidth * nguiCanvasSize.x / _mainSprite.transform.localScale.x;

        // virtualWidth is the collider diameter as a share of the camera's scene width, mapped
        // onto canvas width and divided by the sprite's scale. Example: radius 1, scene width 20,
        // canvas 1000 and scale 1 give 100.
        var newSize = _outerWidget.sizeDelta;
        var children = _hintGrid.GetChildList();
        foreach (var child in children)
        {
			RectTransform hintRect = child.GetComponent<RectTransform>();
			var newHintSize = hintRect.sizeDelta;
			newHintSize.x = virtualWidth + _hitHintSizeAdd;
			hintRect.sizeDelta = newHintSize;
		}
		newSize.x = virtualWidth;
        _outerWidget.sizeDelta = newSize;
    }

	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
	{
	}

	public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
	{
	}

	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
	{
		// Reacts only to hurt events from its own parent.
		if ((object)interactiveObject != Parent) return;
		HitTweener.PlayForward();
	}

	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
	{}

    private void Free(bool instant = false)
    {
	    if (_isFreed) return;
        if (instant)
        {
			// An instant free hides the widget right away and keeps it hidden until the next grab
			// from the pool.
			_forceInvisible = true;
			IsVisible = false;
        }

        StartCoroutine(FreeCoroutine(instant));
    }

	private IEnumerator FreeCoroutine(bool instant)
    {
		// Setting this flag first means later calls exit at once, so the death sequence runs once
		// per use.
		if (_isBeingDestroyed) yield break;
		_isBeingDestroyed = true;

	    // An invisible widget skips the wait, since there is nothing to watch.
	    instant |= !IsVisible;

		foreach (var deathTween in DeathTweeners)
		{
		    deathTween.PlayForward();
		}

        if (!instant)
        {
            // Waits until every arrow animating out is inactive and all death tweeners have
            // finished, then one more second.
            while (_destroyList.Exists(go => go.activeSelf && go.activeInHierarchy) ||
                   DeathTweeners.Exists(tw => tw.isActiveAndEnabled))
            {
                yield return null;
            }
            yield return new WaitForSeconds(1f);
        }

		FreeAllHints();
		foreach (var deathTween in DeathTweeners)
		{
		    deathTween.ResetToBeginning();
            deathTween.enabled = false;
        }
	    Parent = null;
		_hitCount.text = string.Empty;
		// Parent and text are cleared before the widget goes back to the pool.
		ObjectPool.FreeObject(gameObject);
	}

	// обратный вызов обновления числа подсказок у юнита
	public void OnEnemyInteract()
	{
        // Ignores calls while the widget's object is inactive.
        if (!gameObject.activeSelf)
        {
            return;
        }

        var unit = Parent as Enemy;
        if (null == unit || unit.IsSubboss) return;

		// With no actions left, the widget unregisters from the parent and frees itself with the
		// death animation.
		int missedHits = unit.AvaliableActionsCount;
        if (missedHits == 0)
        {
			Parent.SetEnemyHitHints(null);
            Free(false);
            return;
        }

        if (_hitHints.Count == 0)
        {
            return;
        }

		// The last element is the current action's arrow; it is dropped from _hitHints at once,
		// while its fly-out animation runs in a coroutine.
		StartCoroutine(FreeHintAnimatedCoroutine(_hitHints[_hitHints.Count - 1]));
		_hitHints.RemoveAt(_hitHints.Count - 1);
		_hitCount.text = missedHits.ToString();
        _hintGrid.Reposition();
        UpdateHeight();
	}

    // высвобождает иконку при совершении действия
	private IEnumerator FreeHintAnimatedCoroutine(Image sprite)
    {
		// выносим sprite для перемещения
        sprite.transform.SetParent(sprite.transform.parent.parent);
        // The arrow is turned to its flawless sprite, on the same side, for the fly-out.
        var profile = Global.Instance.CombatSceneGuiProfile;
        var isLeft = sprite.sprite == profile.LeftFlawlessHitHintSprite || sprite.sprite == profile.LeftNormalHitHintSprite;
        sprite.sprite = isLeft ? profile.LeftFlawlessHitHintSprite : profile.RightFlawlessHitHintSprite;

        var go = sprite.gameObject;
        foreach (var uiTw in go.GetComponents<UITweener>())
        {
			var tween2DTranslate = uiTw as TweenPositionUGUI;
			if (null != tween2DTranslate)
			{
				tween2DTranslate.SetStartToCurrentValue();
				// Each position tween starts from where the arrow is now. Its target y is set to
				// its start y, so the tween keeps the arrow's height.
				tween2DTranslate.to.y = tween2DTranslate.from.y;
			}
			uiTw.PlayForward();
		}
		// Listing the arrow lets FreeCoroutine wait for it and FreeAllHints return it if the
		// widget is freed first.
		_destroyList.Add(go);
        // ждем пока все анимации отработают
        yield return new WaitForSeconds(1f);
        FreeHintInstant(go);
        _hintGrid.Reposition();
	}

    private void FreeHintInstant(GameObject hint)
    {
        // The side comes from the instance name, which holds the prefab's name.
        var side = hint.name.Contains("Left") ? UnitBase.Side.Left : UnitBase.Side.Right;
	    var sprite = hint.GetComponent<Image>();
	    var profile = Global.Instance.CombatSceneGuiProfile;
	    sprite.sprite = side == UnitBase.Side.Left ? profile.LeftNormalHitHintSprite : profile.RightNormalHitHintSprite;
	    hint.transform.localScale = Vector3.one;
		_tempTweeners.Clear();
		hint.GetComponents(_tempTweeners);
        foreach (var tween in _tempTweeners)
        {
			tween.ResetToBeginning();
            tween.enabled = false;
        }
        // Drops the arrow from both tracking lists before it goes back to the pool, so no list
        // keeps a pooled object.
        _destroyList.Remove(hint);
		_hitHints.Remove(sprite);
        ObjectPool.FreeObject(hint);
	}

    private void FreeAllHints()
    {
        // Walks each list backwards because FreeHintInstant removes entries from the same lists.
        for(int i = _destroyList.Count - 1; i >= 0; i--)
        {
            var obj = _destroyList[i];
            FreeHintInstant(obj);
        }

        for (int i = _hitHints.Count - 1; i >= 0; i--) {
            var img = _hitHints[i];
            var go = img.gameObject;
            FreeHintInstant(go);
        }
    }

	/// <summary>
	/// Calls to this method compile away unless UNITY_ASSERTIONS is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
	private void Validate()
	{
		var parentUnit = Parent as Enemy;
		// Compares remaining actions plus one with the number of arrows shown.
		if (null != parentUnit && ((parentUnit.Actions.Count - parentUnit.CurrentActionIdx + 1) != _hitHints.Count))
		{
			Debug.LogError(string.Format("unit actions {0}, hint actions {1}", parentUnit.Actions.Count - parentUnit.CurrentActionIdx + 1, _hitHints.Count), parentUnit);
		}
	}

	/// <summary>
	/// Pairs a tweener with the enabled state recorded in Awake.
	/// </summary>
	private struct TweenerData
	{
		public UITweener Tweener;
		public bool IsEnabled;
	}
}
