using FatalFight.Achievement;

namespace BuffProfiles
{
	/// <summary>
	/// Base for item buffs driven by an ItemBuffProfile subclass T. The profile is set by Init right
	/// after the component is added, so Awake runs without it; subclasses declare their own Unity
	/// messages.
	/// </summary>
	public abstract class ItemBuffBase<T> : AbstractItemBuff where T : ItemBuffProfile
	{
		public T Profile { get; private set; }

		protected MainCharacter Character
		{
			get { return Global.Instance.Character; }
		}

		public override bool DestroyOnHurt
		{
			get { return Profile.DestroyOnHurt; }
		}

		public override void Init(ItemBuffProfile profile)
		{
			Profile = profile as T;
		}

		/// <summary>
		/// Called each time the item's effect takes place, so achievements can count it.
		/// </summary>
		protected void EffectOn()
		{
			if (AchievementController.Instance != null)
			{
				AchievementController.Instance.OnItemEffect(this);
			}
		}
	}
}
