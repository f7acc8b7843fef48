using System.Linq;
using JetBrains.Annotations;

namespace BuffProfiles
{
	/// <summary>
	/// Counts the kills of the run: every KillCountToKill-th kill takes one more enemy with it, and
	/// every KillCountToHeal-th kill heals one point.
	/// </summary>
	public class KaiAccessoryNinjaVoodooDollItemBuff : ItemBuffBase<KaiAccessoryNinjaVoodooDollItemBuffProfile>
	{
		private int _killCount;
		private int _pendingKills;
		private bool _isKilling;

		private void Awake()
		{
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
		}

		private void OnDestroy()
		{
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			// The doll's own kills are not counted, so one kill cannot chain through the whole wave.
			if (_isKilling)
			{
				return;
			}

			_killCount++;

			if (Profile.KillCountToKill > 0 && _killCount % Profile.KillCountToKill == 0)
			{
				_pendingKills++;
			}

			if (Profile.KillCountToHeal > 0 && _killCount % Profile.KillCountToHeal == 0 && Character.Health < Character.MaxHealth)
			{
				EffectOn();
				Character.AddHealth(1);
			}
		}

		/// <summary>
		/// Kills are reported while the interactive objects may be iterated, so the extra kill waits
		/// for this object's next Update. A kill that finds no ordinary enemy is dropped.
		/// </summary>
		private void Update()
		{
			if (_pendingKills == 0)
			{
				return;
			}
			_pendingKills = 0;

			var character = Character;
			if (character == null || character.IsDead)
			{
				return;
			}

			var enemies = Global.Instance.AllInteractiveObjects.OfType<Enemy>()
				.Where(e => !e.IsDead && !e.IsDestroyed && e.Type == Unit.UnitType.Ninja)
				.ToList();
			if (enemies.Count == 0)
			{
				return;
			}

			var target = enemies.MinBy(e => UnityEngine.Mathf.Abs(e.Pos.x - character.Pos.x));
			EffectOn();
			_isKilling = true;
			target.Die(character, Scoring.HitType.SkillCast);
			_isKilling = false;
		}
	}
}
