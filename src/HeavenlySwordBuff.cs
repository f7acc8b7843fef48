/*
 * Drops weapons next to the character with visual effects. Execute spawns one random weapon from
 * the profile on each side at Profile.Distance. Each weapon gets a bottom effect attached as its
 * lying effect and a top effect above it. The buff timer is set to the same length as those
 * effects. DropAdditionalWeapon spawns one more weapon on a random side.
 */
using UnityEngine;
using MasterGame;

public class HeavenlySwordBuff : BuffBase<HeavenlySwordBuffProfile>
{
    public HeavenlySwordBuff()
    {

    }

    public override bool LockInput
    {
        get { return true; }
    }

    public override bool LockEnemies
    {
        get { return true; }
    }

    public override bool IsReadyToExecute
    {
        get { return true; }
    }

    public override void Execute()
    {
        // With no weapon types there is nothing to pick, so it logs and returns before
        // base.Execute.
        if (Profile.WeaponTypes.Length == 0)
        {
            Debug.LogError("Profile.WeaponTypes.Length == 0");
            return;
        }
        var charPos = Character.Pos;
        // Example: a character at x 3 with Distance 2 places weapons at x 1 and x 5, at the
        // character's y and z.
        var bottomPosRight = charPos.x + Profile.Distance;
        var bottomPosLeft = charPos.x - Profile.Distance;

        StartEffect(new Vector3(bottomPosLeft, charPos.y, charPos.z));
        StartEffect(new Vector3(bottomPosRight, charPos.y, charPos.z));

        Timer = Profile.HeavenlySwordTimer;
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.HeavenlySword, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int) SoundControllerProfile.BuffSounds.HeavenlySword);
        base.Execute();
    }

    public override void Stop()
    {
        base.Stop();
        MaterialController.Instance.StopEvent(this);
    }

    private void StartEffect(Vector3 bottomPosition)
    {
        // The integer Random.Range excludes its upper bound, so any index in the array can be
        // chosen.
        var weapon = Profile.WeaponTypes[Random.Range(0, Profile.WeaponTypes.Length)];
        var weaponObj = Weapon.SpawnWeapon(weapon.WeaponType, bottomPosition);
        // bottom effect
        var bottomEffect = FxController.Instance.StartEffect(weapon.BottomEffectPrefab);
        if (bottomEffect != null)
        {
            bottomEffect.Timer = Profile.HeavenlySwordTimer;
            bottomEffect.Effect.transform.position = bottomPosition;
            bottomEffect.Unlimited = true;
            weaponObj.SetLyingEffect(bottomEffect);
        }
        // top effect
        var topEffect = FxController.Instance.StartEffect(Profile.TopEffectPrefab);
        if (topEffect != null)
        {
            topEffect.Timer = Profile.HeavenlySwordTimer;
            // The top effect keeps the weapon's x and z but uses a fixed profile height.
            var topEffectPos = new Vector3(bottomPosition.x, Profile.TopEffectYPos, bottomPosition.z);
            topEffect.Effect.transform.position = topEffectPos;
        }
    }

    public void DropAdditionalWeapon()
    {
        var charPos = Character.Pos;
        // A Random.value above 0.5 puts the weapon on the right, otherwise on the left, each with
        // about equal chance.
        var pos = charPos.x + (Profile.AdditonalWeaponDistance * (Random.value > .5f ? 1 : -1));
        StartEffect(new Vector3(pos, charPos.y, charPos.z));
    }
}
