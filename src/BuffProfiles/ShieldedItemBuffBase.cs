/*
 * Base for item buffs that can refuse hits on the character; subclasses define AllowHit. This
 * class registers the hit check and shows a deflection effect on each refused hit. It keeps one
 * set of shield effects alive until AllowHit turns true, which is checked every Update.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace BuffProfiles
{
	public abstract class ShieldedItemBuffBase<T> : ItemBuffBase<T> where T : ItemBuffProfile
	{
		private List<FxController.ParticleSystemContainer> _effects;

		protected abstract bool AllowHit { get; }

		protected virtual void Awake()
		{
			EventController.AllowHitCharacterProcessors.Add(AllowHitCharacterProcessor);
		}

		protected virtual void OnDestroy()
		{
			EventController.AllowHitCharacterProcessors.Remove(AllowHitCharacterProcessor);
			StopShieldEffects();
		}

		protected virtual void Update()
		{
			if (AllowHit)
			{
				StopShieldEffects();
			}
		}

		protected virtual bool AllowHitCharacterProcessor([NotNull] IInteractiveObject attacker)
		{
			if (!AllowHit)
			{
				EffectOn();
				Global.Instance.Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflectionDefendedHit, true);
			}
			return AllowHit;
		}

		protected void StartShieldEffects()
		{
			// Effects that are already running are kept, so repeated starts never stack a second
			// set.
			if(_effects != null)
			{
				return;
			}

			_effects = Global.Instance.Character.OnFxEvent(FxEventMapProfile.FxEvent.LesserDeflection, true);
		}

		private void StopShieldEffects()
		{
			if(_effects == null)
			{
				return;
			}

			foreach(var effect in _effects)
			{
				FxController.Instance.RemoveFx(effect, true);
			}
			// Cleared so that the next StartShieldEffects call can spawn a fresh set.
			_effects = null;
		}
	}
}
