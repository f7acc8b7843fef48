namespace BuffProfiles
{
	/// <summary>
	/// While the character is down to MinHealth or less, every score gain gets ScoreAdd more.
	/// </summary>
	public class KaiCostumeRavagedItemBuff : ItemBuffBase<KaiCostumeRavagedItemBuffProfile>
	{
		private void Awake()
		{
			EventController.ScoreIncreaseProcessors.Add(ProcessScoreIncrease);
		}

		private void OnDestroy()
		{
			EventController.ScoreIncreaseProcessors.Remove(ProcessScoreIncrease);
		}

		private float ProcessScoreIncrease(float scoreAdd)
		{
			var character = Character;
			if (character == null || character.Health > Profile.MinHealth || scoreAdd <= 0)
			{
				return scoreAdd;
			}

			EffectOn();
			return scoreAdd + Profile.ScoreAdd;
		}
	}
}
