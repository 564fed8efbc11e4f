/*
 * Base for owned equipment and badges. It stores the UID, resource ID, grade and a new-item flag,
 * and leaves the type, equip slot and equipped state to subclasses. Enchant, transcend and smelt
 * queries default to zero or false for items without them. GetGrade cuts the float grade to an
 * int, e.g. 4.9 gives 4.
 */
using System;

public abstract class Itemable
{
	public enum EType
	{
		Equipment,
		Badge
	}

	public static class EItemType
	{
		/// <summary>
		/// These constants repeat the EType values, so either name can be used in code.
		/// </summary>
		public const EType Equipment = EType.Equipment;
		public const EType Badge = EType.Badge;
	}

	public enum EEquipSlot
	{
		Weapon,
		Armor,
		Acces,
		ChampionBadge,
		CureBadge,
		GuardianBadge,
		MagicalpowersBadge,
		HeavenBadge,
		HellBadge,
		None
	}

	public string UID = string.Empty;
	public int ResID;
	public float Grade;
	public bool bIsNew;

	/// <summary>
	/// new hides object.GetType: a call through an Itemable reference returns EType, while a call
	/// through an object reference still returns System.Type.
	/// </summary>
	public abstract new EType GetType();
	public abstract EEquipSlot GetEquipSlot();
	public abstract bool IsEquip();
	public abstract void SetEquip(bool bEquip);

	public string GetUID() { return UID; }
	public int GetResID() { return ResID; }
	public int GetGrade() { return (int)Grade; }
	public virtual float GetEnchant() { return 0.0f; }
	public virtual int GetEnchantPoint() { return 0; }
	public virtual int GetTranscendValue() { return 0; }
	public virtual bool IsTranscend() { return false; }
	public virtual bool IsSmelt() { return false; }
	public bool IsNew() { return bIsNew; }
	public void ClearNew() { bIsNew = false; }
}
