using UnityEngine;

namespace BuffProfiles
{
	public class KaiAccessoryFoodBasketItemBuff : ItemBuffBase<KaiAccessoryFoodBasketItemBuffProfile>
	{
		/// <summary>
		/// -1 means not rolled yet. The roll is kept, so every maximum-health update of this run adds
		/// the same amount.
		/// </summary>
		private int _healthAdd = -1;

		private void Awake()
		{
			EventController.MaxHealthProcessors.Add(ProcessMaxHealth);
		}

		private void OnDestroy()
		{
			EventController.MaxHealthProcessors.Remove(ProcessMaxHealth);
		}

		private void ProcessMaxHealth(ref int standardHealth, ref int extraHealth)
		{
			if (_healthAdd == -1)
			{
				// The integer Random.Range excludes its maximum, hence the +1: 1 and 3 give 1 to 3.
				_healthAdd = Mathf.Max(0, Random.Range(Profile.MinHealthAdd, Profile.MaxHealthAdd + 1));
				EffectOn();
			}

			extraHealth += _healthAdd;
		}
	}
}
