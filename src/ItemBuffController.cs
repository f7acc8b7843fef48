using System.Collections.Generic;
using System.Linq;
using BuffProfiles;
using FatalFight.Shop;
using UniversalLib;
using UnityEngine;

/// <summary>
/// Keeps one buff for each equipped item that has an item buff profile. Buffs live on this object,
/// so they outlast the character, which is recreated on every restart.
/// </summary>
public class ItemBuffController : MonoBehaviour
{
	public static ItemBuffController Instance { get; private set; }

	private readonly List<AbstractItemBuff> _buffs = new List<AbstractItemBuff>();
	private AbstractItemBuff _hatBuff;
	private bool _isHatFlownDown;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Init()
	{
		RemoveBuffs();
		CreateBuffs();
	}

	/// <summary>
	/// The old buffs are destroyed at once, then EventController lets the item listeners react and
	/// clears every processor list, and only then the buffs of the items equipped now register
	/// again.
	/// </summary>
	public void Reset()
	{
		RemoveBuffs();
		EventController.ProcessItemsReset();
		CreateBuffs();
	}

	/// <summary>
	/// A hurt is reported up to twice for one hit, so the hat flies down only once until RestoreHat.
	/// The hat buff hears its own fly-down before any buff is removed; the removal takes effect at
	/// the end of the frame.
	/// </summary>
	public void OnHurt()
	{
		if (_hatBuff != null && !_isHatFlownDown)
		{
			_isHatFlownDown = true;
			EventController.ProcessHatFlyDown(_hatBuff);
		}

		foreach (var buff in _buffs.Where(b => b != null && b.DestroyOnHurt).ToList())
		{
			_buffs.Remove(buff);
			Destroy(buff);
		}
	}

	/// <summary>
	/// Gives back the hat after a resurrection: its buff is made again if a hurt removed it.
	/// </summary>
	public void RestoreHat()
	{
		_isHatFlownDown = false;

		if (_hatBuff != null && _buffs.Contains(_hatBuff))
		{
			return;
		}

		_hatBuff = CreateBuff(EquipItems.GetEquippedItem(ItemType.Hat));
	}

	private void CreateBuffs()
	{
		_isHatFlownDown = false;

		// The character is not one of the equipped items of its own set, so it is added first.
		var items = new List<CustomizationShopItem> { EquipItems.GetEquippedItem(ItemType.Character) };
		items.AddRange(EquipItems.EquippedShopItems);
		var hat = EquipItems.GetEquippedItem(ItemType.Hat);

		foreach (var item in items.Distinct())
		{
			var buff = CreateBuff(item);
			if (item == hat)
			{
				_hatBuff = buff;
			}
		}
	}

	private AbstractItemBuff CreateBuff(CustomizationShopItem item)
	{
		if (item == null || item.Data == null || item.Buff == null)
		{
			return null;
		}

		var buff = item.Buff.Create(gameObject);
		_buffs.Add(buff);
		return buff;
	}

	/// <summary>
	/// DestroyImmediate runs each buff's OnDestroy now, before new buffs are created.
	/// </summary>
	private void RemoveBuffs()
	{
		foreach (var buff in _buffs)
		{
			if (buff != null)
			{
				DestroyImmediate(buff);
			}
		}
		_buffs.Clear();
		_hatBuff = null;
	}
}
