/*
 * Extends the character's hit reach for a skill-adjusted duration, with material, effect and
 * sound. It is ready only when no weapon is held or the weapon does not shoot projectiles.
 */
using System.Collections.Generic;
using MasterGame;

public class KiStrikesBuff : BuffBase<KiStrikesBuffProfile>
{
	public override bool IsReadyToExecute
	{
		get { return Character.CurrentWeapon == null || !Character.CurrentWeapon.IsShotsProjectiles; }
	}

    private List<FxController.ParticleSystemContainer> _effects;

    public override void Execute()
    {
        base.Execute();
        float hitRange = Character.HitRange + Character.WeaponHitRange;
        // Extra reach is the total reach scaled by RangeFactor minus one: hit range 2, weapon
        // range 1 and factor 1.5 give 1.5 extra, 4.5 in all.
        float distance = hitRange * (Profile.RangeFactor - 1f);
        Character.AdditionalHitRange = distance;
        Skill skill = BuffStarter as Skill;
        // The duration goes through EventController with the starting skill's profile, or null
        // when a Skill did not start this buff.
        Timer = EventController.ProcessSkillDuration(Profile.Duration, skill != null ? skill.SkillProfile : null);
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.KiStrikes, this);
        _effects = Global.Instance.Character.OnFxEvent(FxEventMapProfile.FxEvent.KiStrikesCharacter, true);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.KiStrikesActivation);
    }

    public override void Stop()
    {
        base.Stop();
        MaterialController.Instance.StopEvent(this);
        if (_effects != null)
            foreach (FxController.ParticleSystemContainer particleSystemContainer in _effects)
                FxController.Instance.RemoveFx(particleSystemContainer, true);
    }
}
