namespace FatalFight.Shop
{
	/// <summary>
	/// What a shop tab offers for its item. None is the state of a fresh tab; the lower-case name
	/// of Buy, Equip and Stash is part of the action label's localization key.
	/// </summary>
	public enum ItemStatus
	{
		None,
		Buy,
		Equip,
		Stash,
		Wait
	}
}
