/*
 * Base asset for item buffs: a DestroyOnHurt flag plus the Create factory that each subclass
 * implements.
 */
using UnityEngine;

public abstract class ItemBuffProfile : ScriptableObject
{
	public bool DestroyOnHurt;

	public abstract BuffProfiles.AbstractItemBuff Create(GameObject container);
}
