/*
 * Shows the player's lives from LiveController on a five-part medal, in map, death-screen or
 * restart layout. When lives are infinite and a gold medal is assigned, the gold medal is shown
 * instead. Otherwise Awake sets an initial part count, and Start waits a frame so Init can
 * subscribe to life changes and apply the count again. SetPartsCount picks animator triggers for a
 * rising or falling count and updates the "n/total" label, the extra amulet counter and the
 * per-part tweens. The static flags InstatLiveInitialization and JustBoughtMedal are shared by all
 * medals and are cleared after use.
 */
using System;
using System.Collections;
using FatalFight;
using UnityEngine;

public class UIMedal : MonoBehaviour
{

	public static UIMedal Instance { get; private set; }

	/// <summary>
	/// While true, counts snap to the final state without transition animations; Awake sets it and
	/// Init clears it.
	/// </summary>
	public static bool InstatLiveInitialization;

	/// <summary>
	/// Starts DelayedRestoreMedal on the next count change, which clears it.
	/// </summary>
	public static bool JustBoughtMedal;

	private void Awake()
	{
		UIMedal.Instance = this;
		if (this.InitGoldMedal())
		{
			return;
		}
		// Death medals animate their first change, and other types snap.
		UIMedal.InstatLiveInitialization = true;
		if (this.Type == UIMedal.MedalType.Death)
		{
			UIMedal.InstatLiveInitialization = false;
		}
		this._animator = base.GetComponent<Animator>();
		this._animator.logWarnings = false;
		if (LiveController.Instance != null)
		{
			// The count starts at 0 only right after a purchase when lives are infinite.
			this._currentLivesCount = ((!UIMedal.JustBoughtMedal || !LiveController.Instance.HasInfinityLives) ? LiveController.Instance.Lives : 0);
			int num = this._currentLivesCount;
			if (this.Type == UIMedal.MedalType.Death)
			{
				// The death screen first shows one more part than remains so the loss can animate:
				// 3 lives shows 4, and 5 wraps to 1.
				num = ((num != 5) ? (num + 1) : 1);
			}
			this.SetPartsCount(num, true, this.Type == UIMedal.MedalType.Death);
		}
		if (Global.Instance == null)
		{
			this.ShowExtraAmulets();
		}
		this.CheckAddLivesButton();
	}

	/// <summary>
	/// Returns true when a gold medal is assigned and lives are infinite, after hiding this medal
	/// and its labels and showing the gold one; callers stop their setup on true.
	/// </summary>
	private bool InitGoldMedal()
	{
		if (this.GoldMedal == null || LiveController.Instance == null || !LiveController.Instance.HasInfinityLives)
		{
			return false;
		}
		NGUITools.SetActive(base.gameObject, false);
		if (this.PartsText != null)
		{
			NGUITools.SetActive(this.PartsText.gameObject, false);
		}
		if (this.ExtraLivesText != null)
		{
			NGUITools.SetActive(this.ExtraLivesText.gameObject, false);
		}
		if (this.ExtraLivesText != null)
		{
			NGUITools.SetActive(this.ExtraLivesText.gameObject, false);
		}
		if (this.AddLivesStrite != null)
		{
			NGUITools.SetActive(this.AddLivesStrite.gameObject, false);
		}
		if (this.ExtraAmuletContainer != null)
		{
			NGUITools.SetActive(this.ExtraAmuletContainer.gameObject, false);
		}
		if (this.ExtraAmuletLabel != null)
		{
			NGUITools.SetActive(this.ExtraAmuletLabel.gameObject, false);
		}
		NGUITools.SetActive(this.GoldMedal.gameObject, true);
		return true;
	}

	private IEnumerator Start()
	{
		// Read before the yield, because the first medal's Init clears the shared flag during the
		// wait.
		bool instantInit = UIMedal.InstatLiveInitialization;
		yield return null;
		this.Init();
		// Without instant init, the animator pauses for AnimatorEnableDelay before transitions
		// play.
		if (!instantInit && this._animator != null)
		{
			this._animator.enabled = false;
			yield return new WaitForSeconds(this.AnimatorEnableDelay);
			this._animator.enabled = true;
		}
		if (this.Type == UIMedal.MedalType.Death && LiveController.Instance != null)
		{
			// Passing 4 makes PlayMedalEffect choose the seal-break effect.
			this.PlayMedalEffect(LiveController.Instance.HasInfinityLives ? 4 : LiveController.Instance.Lives);
		}
		yield break;
	}

	private void PlayMedalEffect(int count)
	{
		if (LiveController.Instance == null)
		{
			return;
		}
		// The seal-break prefab is used for 4 or for infinite lives, and the part-remove prefab
		// otherwise.
		GameObject effectPrefab = (count != 4 && !LiveController.Instance.HasInfinityLives) ? this.PartRemoveEffectPrefab : this.SealBreakEffectPrefab;
		if (effectPrefab == null)
		{
			return;
		}
		if (LiveController.Instance.HasInfinityLives)
		{
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.GoldAmuletBreak, new SoundControllerProfile.SoundParam[0]);
		}
		GameObject effect = UnityEngine.Object.Instantiate<GameObject>(effectPrefab, base.transform.position, base.transform.rotation);
		effect.transform.parent = base.transform;
		effect.transform.localScale = Vector3.one;
		// The NGUI layer and render queue 4000 let the effect draw among the UI.
		effect.layer = LayerMask.NameToLayer("NGUI");
		foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>(true))
		{
			renderer.material.renderQueue = 4000;
		}
	}

	private void Init()
	{
		if (LiveController.Instance == null)
		{
			// Init runs again when LiveController reports it is ready.
			LiveController.OnLiveControllerInited += this.Init;
			return;
		}
		if (this.InitGoldMedal())
		{
			return;
		}
		// Without Global.Instance the medal counts up, and otherwise down.
		this.Increasing = (Global.Instance == null);
		LiveController.Instance.OnLivesCountChanged += this.OnLivesChanged;
		this.CheckAddLivesButton();
		// Returns before InstatLiveInitialization is cleared, so the flag stays set in this case.
		if (this.Type == UIMedal.MedalType.Death && LiveController.Instance != null && LiveController.Instance.HasInfinityLives)
		{
			this.PlayInfinityBreak();
			return;
		}
		else
		{
			if (UIMedal.InstatLiveInitialization)
			{
				this.SetInstant(LiveController.Instance.Lives);
			}
			this.SetPartsCount(LiveController.Instance.Lives, false, UIMedal.InstatLiveInitialization);
		}
		UIMedal.InstatLiveInitialization = false;
	}

	private void CheckAddLivesButton()
	{
		if (LiveController.Instance == null)
		{
			return;
		}
		if (this.AddLivesStrite != null)
		{
			// The add-lives sprite is visible only when no lives remain.
			NGUITools.SetActive(this.AddLivesStrite.gameObject, LiveController.Instance.Lives <= 0);
		}
		this.ShowExtraAmulets();
	}

	private void OnDestroy()
	{
		if (LiveController.Instance != null)
		{
			LiveController.Instance.OnLivesCountChanged -= this.OnLivesChanged;
		}
		if (UIMedal.Instance == this)
		{
			UIMedal.Instance = null;
		}
	}

	private void OnLivesChanged()
	{
		// Unity's equality makes a destroyed component equal null, which stops events that arrive
		// after destruction.
		if (this == null)
		{
			return;
		}
		if (this.InitGoldMedal())
		{
			return;
		}
		// With infinite lives only restart medals react: the seal effect plays if lives dropped,
		// then the gold break.
		if (LiveController.Instance.HasInfinityLives)
		{
			if (this.Type == UIMedal.MedalType.Restart)
			{
				if (LiveController.Instance.Lives < this._currentLivesCount)
				{
					this.PlayMedalEffect(4);
				}
				this.PlayInfinityBreak();
			}
		}
		else
		{
			if (this.Type == UIMedal.MedalType.Restart && LiveController.Instance.Lives < this._currentLivesCount)
			{
				this.PlayMedalEffect(LiveController.Instance.Lives);
			}
			this.SetPartsCount(LiveController.Instance.Lives, false, true);
		}
		this.CheckAddLivesButton();
	}

	public void PlayInfinityBreak()
	{
		if (this._animator != null)
		{
			this._animator.SetTrigger("GoldBreak");
		}
	}

	private void ShowExtraAmulets()
	{
		this.SetExtraAmulets((!(LiveController.Instance != null)) ? 0 : LiveController.Instance.ExtraAmulets);
	}

	private void SetExtraAmmuletsWithAdditionalLive()
	{
		// With no lives left and some extra amulets, one more amulet is shown (0 lives and 2
		// amulets shows 3) until SwitchCounter refreshes the count after its delay.
		if (LiveController.Instance == null || LiveController.Instance.Lives > 0 || LiveController.Instance.ExtraAmulets == 0)
		{
			this.ShowExtraAmulets();
			return;
		}
		this.SetExtraAmulets(LiveController.Instance.ExtraAmulets + 1);
	}

	/// <summary>
	/// Does nothing when the count is unchanged, unless forceUpdate is set, or when there is no
	/// animator.
	/// </summary>
	private void SetPartsCount(int count, bool forceInstant = false, bool forceUpdate = false)
	{
		if (this._animator == null || (count == this._currentLivesCount && !forceUpdate))
		{
			return;
		}
		// The shared flag forces the plain numbered triggers.
		forceInstant |= UIMedal.InstatLiveInitialization;
		if (this.TweenLastPart)
		{
			base.StopCoroutine("DisableAnimator");
			base.StartCoroutine(this.DisableAnimator(count, false));
		}
		this._animator.enabled = true;
		if (this.Increasing)
		{
			if (this.PartsText != null)
			{
				this.PartsText.text = count + "/" + this.PartMedals.Length;
			}
			// The previous state is shown before the transition: count 3 snaps to 2 parts and then
			// triggers "2to3".
			this.SetInstant(count - 1);
			switch (count)
			{
			case 0:
				this.SetAnimation("0");
				break;
			case 1:
				this.SetAnimation((!forceInstant) ? "0to1" : "1");
				break;
			case 2:
				this.SetAnimation((!forceInstant) ? "1to2" : "2");
				break;
			case 3:
				this.SetAnimation((!forceInstant) ? "2to3" : "3");
				break;
			case 4:
				this.SetAnimation((!forceInstant) ? "3to4" : "4");
				break;
			case 5:
				this.SetAnimation((!forceInstant) ? "4to5" : "5");
				break;
			}
		}
		else
		{
			this.SetExtraAmmuletsWithAdditionalLive();
			if (this.PartsText != null)
			{
				// During a decrease the label keeps the old value (3 to 2 shows "3/5") until
				// SwitchCounter writes the new one after DecreaseLiveCounterDelay.
				this.PartsText.text = count + ((!UIMedal.InstatLiveInitialization && count < this._currentLivesCount) ? 1 : 0) + "/" + this.PartMedals.Length;
			}
			// The falling case mirrors the rising one: it snaps to count+1 and then triggers the
			// step down.
			this.SetInstant(count + 1);
			if (count < this._currentLivesCount && !UIMedal.InstatLiveInitialization)
			{
				base.StartCoroutine(this.SwitchCounter(this.DecreaseLiveCounterDelay, count));
			}
			// The decrease sound plays only at normal animator speed.
			if (Mathf.Approximately(this._animator.speed, 1f))
			{
				SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int)SoundControllerProfile.GuiSounds.MedalDecrease, new SoundControllerProfile.SoundParam[0]);
			}
			switch (count)
			{
			case 5:
				// In falling mode a count of 5 is a refill, so it animates from empty.
				this.SetAnimation((!forceInstant) ? "0to5" : "5");
				break;
			case 4:
				this.SetAnimation((!forceInstant) ? "5to4" : "4");
				break;
			case 3:
				this.SetAnimation((!forceInstant) ? "4to3" : "3");
				break;
			case 2:
				this.SetAnimation((!forceInstant) ? "3to2" : "2");
				break;
			case 1:
				this.SetAnimation((!forceInstant) ? "2to1" : "1");
				break;
			case 0:
				this.SetAnimation((!forceInstant) ? "1to0" : "0");
				break;
			}
		}
		if (UIMedal.JustBoughtMedal && LiveController.Instance != null)
		{
			base.StopCoroutine("DelayedRestoreMedal");
			base.StartCoroutine(this.DelayedRestoreMedal());
		}
		// Tweens stay on only for the part at index count, the first one not filled.
		for (int i = 0; i < this.PartMedals.Length; i++)
		{
			UIBasicSprite uibasicSprite = this.PartMedals[i];
			foreach (UITweener uitweener in uibasicSprite.GetComponents<UITweener>())
			{
				uitweener.enabled = (i == count);
			}
		}
		// Stored for the unchanged-count check and the rising-or-falling comparison on the next
		// call.
		this._currentLivesCount = count;
	}

	/// <summary>
	/// Every trigger is cleared first so an earlier pending one cannot fire after the new state.
	/// </summary>
	private void SetAnimation(string trigger)
	{
		if (this._animator != null)
		{
			this._animator.ResetTrigger("0");
			this._animator.ResetTrigger("1");
			this._animator.ResetTrigger("2");
			this._animator.ResetTrigger("3");
			this._animator.ResetTrigger("4");
			this._animator.ResetTrigger("5");
			this._animator.ResetTrigger("0to1");
			this._animator.ResetTrigger("1to2");
			this._animator.ResetTrigger("2to3");
			this._animator.ResetTrigger("3to4");
			this._animator.ResetTrigger("4to5");
			this._animator.ResetTrigger("5to4");
			this._animator.ResetTrigger("4to3");
			this._animator.ResetTrigger("3to2");
			this._animator.ResetTrigger("2to1");
			this._animator.ResetTrigger("1to0");
			this._animator.ResetTrigger("0to5");
			this._animator.SetTrigger(trigger);
		}
	}

	private IEnumerator DelayedRestoreMedal()
	{
		// Lives are read once; at 5 the medal shows empty for one frame and then plays "0to5"
		// after any ItemRecievedDialog has closed.
		int lives = LiveController.Instance.Lives;
		this._allowDisableAnimator = false;
		if (lives == 5)
		{
			if (this._animator != null)
			{
				this._animator.enabled = true;
			}
			this.SetAnimation("0");
		}
		yield return null;
		if (lives == 5 && this._animator != null)
		{
			this._animator.enabled = false;
		}
		while (ItemRecievedDialog.Instance != null)
		{
			yield return null;
		}
		if (lives == 5 && this._animator != null)
		{
			this._animator.enabled = true;
		}
		// force bypasses _allowDisableAnimator, which was cleared at the start of this routine.
		base.StartCoroutine(this.DisableAnimator(this._currentLivesCount, true));
		if (lives == 5)
		{
			this.SetAnimation("0to5");
		}
		if (this.MedalBoughtEffect != null)
		{
			GameObject obj = NGUITools.AddChild(this.FullMedal.gameObject, this.MedalBoughtEffect);
			UnityEngine.Object.Destroy(obj, 5f);
		}
		UIMedal.JustBoughtMedal = false;
		yield break;
	}

	/// <summary>
	/// After 1.5 s a map medal stops its animator and sets the colours directly: parts below count
	/// opaque, the rest transparent, with tweens on only at count. A cleared _allowDisableAnimator
	/// cancels this unless force is set.
	/// </summary>
	private IEnumerator DisableAnimator(int count, bool force = false)
	{
		yield return new WaitForSeconds(1.5f);
		if (!this._allowDisableAnimator && !force)
		{
			yield break;
		}
		this._allowDisableAnimator = true;
		if (this.Type == UIMedal.MedalType.Map)
		{
			if (this._animator != null)
			{
				this._animator.enabled = false;
			}
			for (int i = 0; i < this.PartMedals.Length; i++)
			{
				UIBasicSprite uibasicSprite = this.PartMedals[i];
				bool flag = i == count;
				foreach (UITweener uitweener in uibasicSprite.GetComponents<UITweener>())
				{
					uibasicSprite.color = ((i >= count) ? new Color(0f, 0f, 0f, 0f) : new Color(0f, 0f, 0f, 1f));
					uitweener.enabled = flag;
				}
			}
		}
		yield break;
	}

	private IEnumerator SwitchCounter(float delay, int newCount)
	{
		// Near-zero delays skip the wait and update the label on the current frame.
		if (delay > 0.0001f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (this.PartsText != null)
		{
			this.PartsText.text = newCount + "/" + this.PartMedals.Length;
		}
		this.ShowExtraAmulets();
		yield break;
	}

	/// <summary>
	/// Snaps to count parts: the trigger is clamped to 0..5, the full medal is opaque only when
	/// count reaches the part total, and parts below count are opaque. For example, 6 with 5 parts
	/// gives trigger "5" and shows the full medal.
	/// </summary>
	private void SetInstant(int count)
	{
		this.SetAnimation(Mathf.Clamp(count, 0, 5).ToString());
		UIBasicSprite fullMedal = this.FullMedal;
		Color color = this.FullMedal.color;
		int num;
		if (count >= this.PartMedals.Length)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		fullMedal.color = MathUtil.WithA(color, num);
		for (int i = 0; i < this.PartMedals.Length; i++)
		{
			UIBasicSprite uibasicSprite = this.PartMedals[i];
			if (!(uibasicSprite == null))
			{
				uibasicSprite.color = MathUtil.WithA(uibasicSprite.color, (i >= count) ? 0 : 1);
				foreach (UITweener uitweener in uibasicSprite.GetComponents<UITweener>())
				{
					uitweener.enabled = (i == count);
				}
			}
		}
	}

	private void SetExtraAmulets(int count)
	{
		if (this.ExtraAmuletContainer != null && this.ExtraAmuletLabel != null)
		{
			// The container hides at zero, and the label is updated either way.
			NGUITools.SetActive(this.ExtraAmuletContainer.gameObject, count > 0);
			this.ExtraAmuletLabel.text = count.ToString();
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Editor context-menu entries for trying out each part count and the gold break.
	/// </summary>
	[ContextMenu("Set 0")]
	private void Set0()
	{
		this.SetPartsCount(0, false, false);
	}

	[ContextMenu("Set 1")]
	private void Set1()
	{
		this.SetPartsCount(1, false, false);
	}

	[ContextMenu("Set 2")]
	private void Set2()
	{
		this.SetPartsCount(2, false, false);
	}

	[ContextMenu("Set 3")]
	private void Set3()
	{
		this.SetPartsCount(3, false, false);
	}

	[ContextMenu("Set 4")]
	private void Set4()
	{
		this.SetPartsCount(4, false, false);
	}

	[ContextMenu("Set 5")]
	private void Set5()
	{
		this.SetPartsCount(5, false, false);
	}

	[ContextMenu("Break Inf")]
	private void BreakInf()
	{
		this.PlayInfinityBreak();
		this.PlayMedalEffect(4);
	}

	public bool Increasing;

	public UILabel PartsText;

	public UILabel ExtraLivesText;

	public UIBasicSprite[] PartMedals;

	public UIBasicSprite FullMedal;

	public UISprite AddLivesStrite;

	public UIButton AddHealthButton;

	public float AnimatorEnableDelay;

	public GameObject SealBreakEffectPrefab;

	public GameObject PartRemoveEffectPrefab;

	public GameObject MedalBoughtEffect;

	public UIWidget ExtraAmuletContainer;

	public UILabel ExtraAmuletLabel;

	public UIMedal GoldMedal;

	public float DecreaseLiveCounterDelay = 1f;

	public bool TweenLastPart;

	public UIMedal.MedalType Type;

	private Animator _animator;

	private bool _allowDisableAnimator = true;

	private int _currentLivesCount;

	public UIButton[] EnabledAfterAnimationButtons;

	public enum MedalType
	{
		Map,
		Death,
		Restart
	}
}
