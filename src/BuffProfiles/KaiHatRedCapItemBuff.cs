using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace BuffProfiles
{
	public class KaiHatRedCapItemBuff : ItemBuffBase<KaiHatRedCapItemBuffProfile>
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
			if (enemy.Type == Unit.UnitType.SubBoss && SkillsController.Instance.CurrentSkills.Count != 0)
			{
				// Picks the skill furthest from recharge and fills it completely, e.g. 5 of 12
				// kills gives 7 more.
				var selectedSkill = SkillsController.Instance.CurrentSkills.MaxBy(s => s.RequiredKillCount - s.KillCount);
				selectedSkill.OnKillEvent(selectedSkill.RequiredKillCount - selectedSkill.KillCount);
			}
		}
	}
}
