/*
 * Heals the character by a profile amount, with an effect, material event and sound lasting a
 * profile timer; Stop clears the effects and the material event.
 */
using System.Collections.Generic;
using MasterGame;

public class InternalReservesBuff : BuffBase<InternalReservesBuffProfile>
{
	public bool IsRestoredHealth { get; private set; }
	public override bool IsReadyToExecute
	{
		get { return true; }
	}

    private List<FxController.ParticleSystemContainer> _effects;

    public override void Execute()
    {
        // When the character is hurt, IsRestoredHealth is set and Scoring's LockState stays true
        // across base.Execute; it is cleared right after in every case.
        if (Character.Health < Character.MaxHealth)
        {
            IsRestoredHealth = true;
            Scoring.Instance.LockState = true;
        }

        base.Execute();
        Scoring.Instance.LockState = false;
        MainCharacter character = Global.Instance.Character;
        character.AddHealth(Profile.Health);
        _effects = character.OnFxEvent(FxEventMapProfile.FxEvent.InternalReserves, true);
        // The timer is set after base.Execute, so this value is the one that takes effect.
        Timer = Profile.EffectTimer;
        MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.InternalReverses, this);
        SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Buffs, (int)SoundControllerProfile.BuffSounds.InternalReserves);
    }

    public override void Stop()
    {
        foreach (FxController.ParticleSystemContainer particleSystemContainer in _effects)
            FxController.Instance.RemoveFx(particleSystemContainer, true);
        _effects.Clear();
        base.Stop();
        MaterialController.Instance.StopEvent(this);
    }
}
