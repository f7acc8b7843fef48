using System.Collections;

namespace BuffProfiles
{
	/// <summary>
	/// Charges every selected skill once the battle starts, so the first use of each needs no kills.
	/// </summary>
	public class KaiAccessoryGiantScrollItemBuff : ItemBuffBase<KaiAccessoryGiantScrollItemBuffProfile>
	{
		private IEnumerator Start()
		{
			// The skills are rebuilt right after the item buffs, so one frame passes first; then the
			// intro has to end.
			yield return null;
			while (!Global.IsBattleStarted)
			{
				yield return null;
			}

			var charged = false;
			foreach (var skill in SkillsController.Instance.CurrentSkills)
			{
				if (skill.IsAllowed && !skill.IsSkillStarted && skill.KillCount < skill.RequiredKillCount)
				{
					skill.OnKillEvent(skill.RequiredKillCount - skill.KillCount);
					charged = true;
				}
			}

			if (charged)
			{
				EffectOn();
			}
		}
	}
}
