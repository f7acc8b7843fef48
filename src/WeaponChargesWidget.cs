using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Combat popup that shows either a buff icon or the current weapon's remaining charges, placed
/// midway between the two hit zones. AnimationOn must be called first: it triggers "start", picks
/// the last executed buff if it has a popup icon, and caches the hit zones and icon image that
/// LateUpdate uses. LateUpdate refreshes icon, count and fill every frame and calls CallDestroy
/// when the character dies, the level ends or nothing is left to show. CallDestroy triggers "end"
/// only once per AnimationOn, guarded by _isDestroyed.
/// </summary>
public class WeaponChargesWidget : MonoBehaviour
{
    public float EndAnimationLength = 2f;

    public UnityEngine.UI.Text Label;
    public GameObject Icon;
    public GameObject TextBackground;
    public UnityEngine.UI.Image FillIcon;
    public bool IsAnimationDone;

    private Transform _leftHitZone;
    private Transform _rightHitZone;
    private Animator _animator;
    private AbstractBuff _buff;
    private UnityEngine.UI.Image _iconSprite;

    private static WeaponChargesWidget _instance;
    private bool _isDestroyed;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void AnimationOn()
    {
        IsAnimationDone = false;
        _isDestroyed = false;
        _animator.SetTrigger("start");

        if (Global.Instance.IsBossFight)
        {
            CombatSceneGuiMap.Instance.HideObject(gameObject);
        }

        var chr = Global.Instance.Character;
        // Falls back to the back weapon when no weapon is in hand.
        var weapon = chr.CurrentWeapon ?? chr.BackWeapon;

        _buff = AbstractBuff.ExecutedBuffs.LastOrDefault();

        _iconSprite = Icon.GetComponent<UnityEngine.UI.Image>();
        // A buff without a popup icon counts as no buff, so the weapon's sprite is used instead.
        if (_buff && _buff.BaseProfile.CombatPopupIcon == null)
            _buff = null;

        _instance = this;
        // These transforms are read every LateUpdate, so AnimationOn must run before the widget
        // updates.
        _leftHitZone = CombatSceneGuiMap.Instance.LeftHitZone.transform;
        _rightHitZone = CombatSceneGuiMap.Instance.RightHitZone.transform;

        if (_buff && _buff.BaseProfile.CombatPopupIcon != null)
        {
            _iconSprite.sprite = _buff.BaseProfile.CombatPopupIcon;
        }
        else if (weapon && weapon.Profile.WeaponChargesSprite != null)
        {
            _iconSprite.sprite = weapon.Profile.WeaponChargesSprite;
        }
    }

    private void OnEnable()
    {
        var chr = Global.Instance.Character;
        if (chr == null)
        {
            CallDestroy();
            return;
        }
        Weapon weapon = chr.CurrentWeapon ?? chr.BackWeapon;

        // A buff with a popup icon keeps the widget active; otherwise it is deactivated when the
        // weapon has no charges sprite or its timer has expired.
        if (_buff && _buff.BaseProfile.CombatPopupIcon != null)
        {
        }
        else
        {
            if (weapon && weapon.Profile.WeaponChargesSprite != null)
            {
                if (weapon.UseTimer && weapon.IsTimerExpired)
                {
                    base.gameObject.SetActive(false);
                }
            }
            else
            {
                base.gameObject.SetActive(false);
            }
        }
    }

    private void LateUpdate()
    {
        MainCharacter chr = Global.Instance.Character;

        if (chr == null || chr.IsDead || (chr.CurrentState == Unit.UnitState.Death) || Global.Instance.IsLevelComplete || Global.Instance.IsGameOver)
        {
            CallDestroy();
            return;
        }

        if (Global.Instance.IsBossFight)
        {
            // During a boss fight the animator is held on Idle and the widget hidden every frame.
            _animator.Play("Idle");
            CombatSceneGuiMap.Instance.HideObject(gameObject);
            return;
        }

        Weapon weapon = chr.CurrentWeapon ?? chr.BackWeapon;

        if (_buff && _buff.BaseProfile.CombatPopupIcon != null)
        {
            _iconSprite.sprite = _buff.BaseProfile.CombatPopupIcon;
            NGUITools.SetActive(TextBackground, false);
        }
        else if (weapon && weapon.Profile.WeaponChargesSprite != null)
        {
            _iconSprite.sprite = weapon.Profile.WeaponChargesSprite;
            // The "##" format rounds and prints nothing for zero: 3.6 seconds shows "4", 12 hits
            // show "12", 0 shows an empty label.
            Label.text = (weapon.UseTimer ? weapon.UsingTime : weapon.HitCount).ToString("##");
            // The text background appears only when neither WeaponMode nor DefenderMode has an
            // instance.
            NGUITools.SetActive(TextBackground, WeaponMode.Instance == null && DefenderMode.Instance == null);
            if (FillIcon != null)
                FillIcon.fillAmount = weapon.UseTimer ? weapon.UsingTime / weapon.StartUsingTime : (float)weapon.HitCount / weapon.StartHitCount;

            // An expired timer starts the end animation, but this frame's positioning still runs.
            if (weapon.UseTimer && weapon.IsTimerExpired)
                CallDestroy();
        }
        else
        {
            CallDestroy();
            return;
        }

        float invertedUiScale = CombatSceneGuiMap.Instance.NGUIScale / CombatSceneGuiMap.Instance.UnityScale;
        // Midpoint of the two hit zones' local positions.
        transform.localPosition = (_leftHitZone.localPosition + _rightHitZone.localPosition) / 2f;
    }

    private void CallDestroy()
    {
        // LateUpdate may call this every frame; the flag keeps "end" from retriggering and stops
        // further coroutines from starting until AnimationOn resets it.
        if (_isDestroyed)
            return;

        _isDestroyed = true;

        // Sets playback to normal speed before the end trigger fires.
        _animator.speed = 1f;
        _animator.SetTrigger("end");

        StartCoroutine(SetActiveAfterSec(false, EndAnimationLength));
    }
    private IEnumerator SetActiveAfterSec(bool active, float sec = 0f)
    {
        yield return new WaitForSeconds(EndAnimationLength);
        yield return true;
    }
}
