/*
 * On each enemy kill, finds the first buff in AbstractBuff.ExecutedBuffs whose BaseProfile is
 * listed in Profile.Buffs, and the current skill that started that buff. It then waits for the
 * buff to stop before crediting the skill with kills. Each qualifying kill starts its own
 * coroutine, so several kills during one buff each report once the buff ends.
 */
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatBlackSunglassesItemBuff : ItemBuffBase<KaiHatBlackSunglassesItemBuffProfile>
	{
		private void Awake()
		{
			EventController.EnemyKilledProcessors.Add(OnEnemyKilled);
		}

		private void OnDestroy()
		{
			EventController.EnemyKilledProcessors.Remove(OnEnemyKilled);
		}

		private void OnEnemyKilled([NotNull] Enemy enemy, [NotNull] ISceneObject killer, bool isCriticalHit, Scoring.HitType? hitType)
		{
			var killerBuff = AbstractBuff.ExecutedBuffs.FirstOrDefault(b => Profile.Buffs.Contains(b.BaseProfile));

			if (killerBuff == null)
			{
				return;
			}

			var skill = SkillsController.Instance.CurrentSkills.FirstOrDefault(s => killerBuff.BuffStarter == s);

			if (skill == null)
			{
				return;
			}

			StartCoroutine(KillReporterCoroutine(skill, killerBuff));
		}

		[NotNull]
		private IEnumerator KillReporterCoroutine([NotNull] Skill skill, [NotNull] AbstractBuff buff)
		{
			while (!buff.IsStopped)
			{
				yield return null;
			}
			
			// Credits one less than BuffRechargePerKill, so with a value of 3 the skill receives
			// 2.
			skill.OnKillEvent(Profile.BuffRechargePerKill - 1);
		}
	}
}
