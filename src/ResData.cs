/*
 * Holds the serializable record types behind the game's resource tables: creatures, transcend
 * pairs, chapters, items, prices, badges, quests, messages, shop entries, buffs and account
 * limits. Many records keep numbers and paths as encrypted strings. Read-only properties pass that
 * text through Utility.AES.AESDecrypt128 and then parse it, and they repeat the work on every
 * read. The key is either a static string of the class or is built from the record's own
 * encryptedIndex text, so that field must be loaded before any dependent property is read.
 * ResCreature also builds its lobby animation and lobby sound lists lazily and caches them.
 */
using System;
using UnityEngine;

using Utility;

/// <summary>
/// One creature or hero row. Plain fields such as Name, Scale and the enum types are read directly,
/// and each encrypted field has a matching property. Index, GroudID and EvolutionID use the
/// one-argument decrypt call. Every other encrypted property uses key + encryptedIndex + key1, so
/// replacing encryptedIndex without re-encrypting the other fields changes the key those fields are
/// read with.
/// </summary>
[Serializable]
public class ResCreature
{
	/// <summary>
	/// Prefix of the per-record key. It is public, static and writable, so assigning it changes the
	/// key for every ResCreature read afterwards.
	/// </summary>
	public static string key = "234#$%6";
	/// <summary>
	/// Suffix of the per-record key, placed after the encrypted index text.
	/// </summary>
	public static string key1 = "%#$kljig";
	public int Area;
	public eCharacterType CharType;
	public eCampType CampType;
	public string Name;
	public string SecondsName;
	public float Scale;
	/// <summary>
	/// Decrypted without an explicit key to give Index, and also used as raw text inside the key
	/// for most other encrypted fields.
	/// </summary>
	public string encryptedIndex;
	public string encryptedGroudID;
	public string encryptedEvolutionID;
	public string ClassName;
	public eClassType Class;
	public string encryptedLevel;
	public string encyptedGrade;
	public string encryptedEnchant;
	public string encryptedResModelPath;
	public string encryptedResMtrlPath;
	public string Sound_Attack;
	public string encryptedHP;
	public string encryptedCritcalMultiple;
	public string Sound_Die;
	public string encryptedCriticalRate;
	public string encryptedAtkSpd;
	public string encryptedAtkFrequency;
	public string encryptedMoveSpd;
	public string encryptedAtk;
	public string encryptedBattleMoveSpd;
	public string encryptedSightRange;
	public string encryptedDodgeRateDecrease;
	public string encryptedCriticalRateDecrease;
	public string encryptedCriticalDamageDecrease;
	public eArmorType ArmorType;
	public string encryptedSightAngle;
	public eAttackType AtkType;
	public string Sound_Take;
	public string encryptedAtkRange;
	/// <summary>
	/// Kept as plain strings; Reset fills five empty slots, the same count it gives
	/// encryptedSkills.
	/// </summary>
	public string[] SkillAnims;
	public string encryptedDef;
	public string encryptedAtkAngle;
	/// <summary>
	/// Stored as a plain byte, not encrypted.
	/// </summary>
	public byte AIType;
	public string encryptedProjectileID;
	/// <summary>
	/// Reset sets this to -1.
	/// </summary>
	public int Attr;
	/// <summary>
	/// Read through GetSkill, where an empty slot yields -1.
	/// </summary>
	public string[] encryptedSkills;
	public string CostumeIconName;
	public string IconName;
	public string[] encryptedLobbyAnims;
	/// <summary>
	/// Decrypted copy of encryptedLobbyAnims, built on the first RandLobbyAnim read. NonSerialized
	/// keeps it out of saved data, so a deserialized record starts with null here and rebuilds it.
	/// </summary>
	[NonSerialized]
	string[] strLobbyAnims;
	/// <summary>
	/// One past the last non-empty decrypted lobby animation, or 0 when all are empty. It is set
	/// only while the cache is being built.
	/// </summary>
	[NonSerialized]
	int iLobbyAnimCount = 0;
	public string[] encryptedLobbySounds;
	/// <summary>
	/// Cache shared by arrLobbysSounds and RandLobbySound; whichever is read first fills it.
	/// </summary>
	[NonSerialized]
	string[] strLobbySounds;
	/// <summary>
	/// Same meaning as iLobbyAnimCount, but for lobby sounds.
	/// </summary>
	[NonSerialized]
	int iLobbySoundCount = 0;

	/// <summary>
	/// Picks the display name by transcend value: 2.0 or more gives SecondsName, and anything
	/// lower, including the default 0, gives Name. For example, 1.5 gives Name and 2.0 gives
	/// SecondsName.
	/// </summary>
	public string GetHeroName(float Transcend = 0.0f)
	{
		if (Transcend >= 2.0)
			return SecondsName;
		else
			return Name;
	}
	
	/// <summary>
	/// True when the decrypted Grade is 11 or more. Each call decrypts and parses the grade again,
	/// so bad encyptedGrade text throws here.
	/// </summary>
	public bool IsImmortalWarrior()
	{
		if (Grade >= 11)
			return true;

		return false;
	}

	/// <summary>
	/// Serialized as its underlying int, so member order fixes the stored numbers.
	/// </summary>
	public enum eCharacterType
	{
		Character,
		Boss,
		Summon_Object,
		Minion,
		Ward,
		Monster,
		Tower,
		Normal,
		Material,
		TDBoss,
		TDTower,
		Hide,
		EventMaterial,
		EventCharacter,
		StageBoss,
		Chinacharacter,
		TDBoss_Tower,
		Costume,
		TranscendMaterial,
		/// <summary>
		/// None aliases Character, so both are 0 and compare equal.
		/// </summary>
		None = Character
	}

	public enum eClassType
	{
		Melee_Raid,
		Melee_Deal,
		Defense,
		Summon,
		Ranged_Magic,
		Ranged_Piercing,
		Ranged_Explosion,
		Support_Mix,
		Support_Heal,
		Summon_Object,
		Melee_Assassin,
		/// <summary>
		/// NONE is -1, outside the 0-based run of the named classes.
		/// </summary>
		NONE = -1
	}

	/// <summary>
	/// Alias constant that lets Transcend be written in place of TranscendMaterial.
	/// </summary>
	public static class ECharType { public const eCharacterType Transcend = eCharacterType.TranscendMaterial; }

	public enum eArmorType
	{
		Normal,
		Light,
		Medium,
		Heavy,
		Boss
	}

	public enum eAttackType
	{
		Normal,
		Melee,
		Piercing,
		Magic,
		Boss
	}

	public enum eCampType
	{
		Camp_None,
		Camp_Heaven,
		Camp_Hell,
		Camp_Etc
	}

	/// <summary>
	/// Int32.Parse throws if the decrypted text is not a valid integer. There is no empty check
	/// here, unlike EvolutionID.
	/// </summary>
	public int Index { get { return Int32.Parse(Utility.AES.AESDecrypt128(encryptedIndex));} }
	public int GroudID{get{return Int32.Parse(Utility.AES.AESDecrypt128(encryptedGroudID));}}

	/// <summary>
	/// A null or empty encryptedEvolutionID reads as 0 instead of throwing.
	/// </summary>
	public int EvolutionID
	{
		get
		{
			if(string.IsNullOrEmpty(encryptedEvolutionID))
				return 0;

			return Int32.Parse(Utility.AES.AESDecrypt128(encryptedEvolutionID));
		}
	}
	
	/// <summary>
	/// Byte.Parse accepts only 0 to 255, so decrypted text outside that range throws
	/// OverflowException. Grade and Enchant follow the same rule and use the same per-record key.
	/// </summary>
	public byte Level{get{return Byte.Parse(Utility.AES.AESDecrypt128(encryptedLevel, key+encryptedIndex+key1));}}
	public byte Grade{get{return Byte.Parse(Utility.AES.AESDecrypt128(encyptedGrade, key+encryptedIndex+key1));}}
	public byte Enchant{get{return Byte.Parse(Utility.AES.AESDecrypt128(encryptedEnchant, key+encryptedIndex+key1));}}

	/// <summary>
	/// Paths are returned as the decrypted string, with no parsing.
	/// </summary>
	public string ResModelPath {get{return Utility.AES.AESDecrypt128(encryptedResModelPath, key+encryptedIndex+key1);}}
	public string ResMtrlPath{get{return Utility.AES.AESDecrypt128(encryptedResMtrlPath, key+encryptedIndex+key1);}}

	/// <summary>
	/// InvariantCulture makes '.' the decimal separator whatever the device locale. Text such as
	/// "1.5" therefore reads as 1.5 even where the culture uses a comma. The remaining float stats
	/// use the same pattern.
	/// </summary>
	public float HP{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedHP, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float CritcalMultiple{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedCritcalMultiple, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float CriticalRate{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedCriticalRate, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float AtkSpd{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedAtkSpd, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float AtkFrequency{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedAtkFrequency, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float MoveSpd{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedMoveSpd, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float Atk{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedAtk, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float BattleMoveSpd{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedBattleMoveSpd, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float SightRange{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedSightRange, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}

	/// <summary>
	/// Optional stat: null or empty text reads as 0 instead of throwing.
	/// </summary>
	public float DodgeRateDecrease
	{
		get
		{
			if(string.IsNullOrEmpty(encryptedDodgeRateDecrease))
				return 0.0f;
			
			return float.Parse(Utility.AES.AESDecrypt128(encryptedDodgeRateDecrease, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Same optional rule as DodgeRateDecrease: missing text reads as 0.
	/// </summary>
	public float CriticalRateDecrease
	{
		get
		{
			if(string.IsNullOrEmpty(encryptedCriticalRateDecrease))
				return 0.0f;
			
			return float.Parse(Utility.AES.AESDecrypt128(encryptedCriticalRateDecrease, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Same optional rule: missing text reads as 0.
	/// </summary>
	public float CriticalDamageDecrease
	{
		get
		{
			if(string.IsNullOrEmpty(encryptedCriticalDamageDecrease))
				return 0.0f;
			
			return float.Parse(Utility.AES.AESDecrypt128(encryptedCriticalDamageDecrease, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public float SightAngle{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedSightAngle, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float AtkRange{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedAtkRange, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float Def{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedDef, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	public float AtkAngle{get{return float.Parse(Utility.AES.AESDecrypt128(encryptedAtkAngle, key+encryptedIndex+key1), System.Globalization.CultureInfo.InvariantCulture);}}
	/// <summary>
	/// Unlike the float stats, this is parsed as an int with no culture argument.
	/// </summary>
	public int ProjectileID{get{return Int32.Parse(Utility.AES.AESDecrypt128(encryptedProjectileID, key+encryptedIndex+key1));}}
	
	/// <summary>
	/// Returns -1 for an empty slot, otherwise the decrypted skill id. aIndex must fall within
	/// encryptedSkills, which has five slots after Reset. An index outside it throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int GetSkill(int aIndex)
	{
		if(string.IsNullOrEmpty(encryptedSkills[aIndex]))
			return -1;
		
		return Int32.Parse(Utility.AES.AESDecrypt128(encryptedSkills[aIndex], key+encryptedIndex+key1));
	}

	/// <summary>
	/// Returns a random lobby animation, or string.Empty when none is set. The first read decrypts
	/// every entry into strLobbyAnims. Later reads reuse that cache even if encryptedLobbyAnims
	/// changes afterwards, including after Reset.
	/// </summary>
	public string RandLobbyAnim
	{
		get
		{
			if(strLobbyAnims == null)
			{
				strLobbyAnims = new string[encryptedLobbyAnims.Length];
				for(int i=0; i<strLobbyAnims.Length; ++i)
				{
					strLobbyAnims[i] = Utility.AES.AESDecrypt128(encryptedLobbyAnims[i], key+encryptedIndex+key1);
					// Overwriting the count at each non-empty entry leaves it at one past the last
					// filled slot. For example, filled slots 0 and 4 give 5.
					if(!string.IsNullOrEmpty(strLobbyAnims[i]))
						iLobbyAnimCount = i + 1;
						
				}
			}
			
			if(iLobbyAnimCount == 0)	return string.Empty;
			
			// Random.Range with int arguments excludes the upper bound, so picks span 0 to
			// iLobbyAnimCount - 1. For example, entries "a", "", "b" followed by empties give a
			// count of 3, so index 1 can come up and return the empty string.
			int anim = UnityEngine.Random.Range(0, iLobbyAnimCount);
			return strLobbyAnims[anim];			
		}
	}
	
	/// <summary>
	/// Returns the cached decrypted array itself, not a copy, so writing into it changes what
	/// RandLobbySound picks. Its length equals encryptedLobbySounds, empty slots included.
	/// </summary>
	public string[] arrLobbysSounds
	{
		get
		{
			if(strLobbySounds == null)
			{
				strLobbySounds = new string[encryptedLobbySounds.Length];
				for(int i=0; i<strLobbySounds.Length; ++i)
				{
					strLobbySounds[i] = Utility.AES.AESDecrypt128(encryptedLobbySounds[i], key+encryptedIndex+key1);
					if(!string.IsNullOrEmpty(strLobbySounds[i]))
						iLobbySoundCount = i + 1;
				}
			}
			
			return strLobbySounds;
		}
	}
	
	public string RandLobbySound
	{
		get
		{
			if(strLobbySounds == null)
			{
				// Builds the same cache as arrLobbysSounds, so after either one is read the other
				// reuses the result.
				strLobbySounds = new string[encryptedLobbySounds.Length];
				for(int i=0; i<strLobbySounds.Length; ++i)
				{
					strLobbySounds[i] = Utility.AES.AESDecrypt128(encryptedLobbySounds[i], key+encryptedIndex+key1);
					if(!string.IsNullOrEmpty(strLobbySounds[i]))
						iLobbySoundCount = i + 1;
				}
			}
			
			// An all-empty sound list gives string.Empty rather than calling Random.Range with an
			// empty span.
			if(iLobbySoundCount == 0)	return string.Empty;
			
			int iSound = UnityEngine.Random.Range(0, iLobbySoundCount);
			return strLobbySounds[iSound];
		}
	}
	
	/// <summary>
	/// Restores a blank record. It clears the index, the paths and the core stats, sets Class to
	/// Melee_Raid and Attr to -1, and allocates empty skill and lobby slots. Level, Grade, Enchant,
	/// the remaining encrypted stats and the two lobby caches keep their values.
	/// </summary>
	public void Reset()
	{
		encryptedIndex = string.Empty;
		encryptedResModelPath = string.Empty;
		encryptedResMtrlPath = string.Empty;
		Class = eClassType.Melee_Raid;

		encryptedAtk = string.Empty;
		encryptedDef = string.Empty;
		encryptedHP = string.Empty;
		encryptedCriticalRate = string.Empty;
		encryptedAtkSpd = string.Empty;
		encryptedMoveSpd = string.Empty;
		encryptedBattleMoveSpd = string.Empty;
		encryptedSightRange = string.Empty;
		encryptedAtkRange = string.Empty;
		Attr = -1;

		// Five skill slots, all empty, so GetSkill returns -1 for indices 0 to 4.
		encryptedSkills = new string[5] {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
		SkillAnims = new string[5];
		for(int i=0; i<SkillAnims.Length; ++i)
			SkillAnims[i] = string.Empty;

		// Ten fixed slots; RandLobbyAnim only picks from slots up to the last non-empty one.
		encryptedLobbyAnims = new string[10] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
											  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

		encryptedLobbySounds = new string[10] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
											  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
	}
}

/// <summary>
/// Pairs a transcend target id with its material id. Both decrypt with the class's static key and
/// throw if the text is not an integer.
/// </summary>
[Serializable]
public class ResHero2ndTranscend
{
	public static string key = "235fCE";
	public string encryptedResTargetId;
	public string encryptedResMaterialId;
		
	public int ResTargetId
	{
		get
		{
			return Int32.Parse(Utility.AES.AESDecrypt128(encryptedResTargetId, key));
		}
	}
	
	public int ResMaterialId
	{
		get
		{
			return Int32.Parse(Utility.AES.AESDecrypt128(encryptedResMaterialId, key));
		}
	}
}

/// <summary>
/// Chapter row in plain fields, holding a start and an end act number.
/// </summary>
[Serializable]
public class ResChapter
{
	public int iIndex;
	public int iStartAct;
	public int iEndAct;
	public string strDesc;
	public string strTitle;
}

/// <summary>
/// Plain reward row with no encrypted fields.
/// </summary>
[Serializable]
public class ResFriendReward
{
	public int Type;
	public int Count;
	public int MsgType;
}

/// <summary>
/// Item catalog row with no encrypted fields.
/// </summary>
[Serializable]
public class ItemRes
{
	public EConsumeType ItemConsumeType;
	public string sItemID;
	public string ItemName;
	public int RefID;
	public EShopTab ShopTab;
	public EItemType ItemType;
	public float ItemGrade;
	public float Enchant;
	public string ItemIconName;
	public int Amount;

	/// <summary>
	/// sItemID is plain text, not encrypted, and Int32.Parse throws on empty or non-numeric ids.
	/// </summary>
	public int ItemID { get{ return Int32.Parse(sItemID); } }

	public enum EShopTab
	{
		Item,
		Cash,
		Gold,
		Stamina,
		Gacha,
		Heart,
	}
	
	public enum EItemType
	{
		Weapon,
		Armor,
		Acces,
		Hero,
		Heart,
		Crystal,
		Lottery,
		Magicpowder,
		MessageboxAncientrelic,
		Gold,
		Guildheart,
		Key,
		GlobalBuff,
		ChangeAccountname,
		ChangeGuildname,
		Stamina,
		Hammer,
		DefStone,
		MeleeStone,
		RangedStone,
		HealStone,
		RelicTicket,
		ExchangeTicket,
		ChooseStone,
		MedicineAtk,
		MedicineDef,
		MedicineHp,
		Badge,
		CombinePoint,
		Costume,
		GuildCoin,
		ExpUpSmallPotion,
		ExpUpMiddlePotion,
		ExpUpBigPotion,
		FreeHero,
		Runes,
		NoneType,
		/// <summary>
		/// Disposable aliases Weapon, so both are 0.
		/// </summary>
		Disposable = Weapon
	}

	public enum EEquipmentSlotType { Weapon, Armor, Accessory }

	public enum EConsumeType
	{
		CType_Eternal,
		CType_Count,
		CType_TimeLimit,
		CType_Buff
	}
}

/// <summary>
/// Item status row with two status slots, each holding a min, max, random and multiplier value.
/// </summary>
[Serializable]
public class ResItemStataus
{
	public static string key = "202#0Ze";
	public string encryptedIndex;
	public Utility.Game.EItemStatus Status01;
	public string encryptedValueMin01;
	public string encryptedValueMax01;
	public string encryptedRandom01;
	public string encryptedMulti01;
	public Utility.Game.EItemStatus Status02;
	public string encryptedValueMin02;
	public string encryptedValueMax02;
	public string encryptedRandom02;
	public string encryptedMulti02;

	/// <summary>
	/// Only Index uses the class key. Every value below uses this row's encryptedIndex text as its
	/// key, so values are read with the index text stored alongside them.
	/// </summary>
	public int Index { get { return Int32.Parse(Utility.AES.AESDecrypt128(encryptedIndex, ResItemStataus.key));} }
	public float ValueMin01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMin01, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float ValueMax01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMax01, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Random01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedRandom01, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Multi01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedMulti01, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float ValueMin02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMin02, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float ValueMax02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMax02, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Random02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedRandom02, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Multi02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedMulti02, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
}


/// <summary>
/// Enchant price row, matched through HashKey.
/// </summary>
[Serializable]
public class ResItemEnchantPrice
{
	public int HashKey = 0;
	public string encryptedGoldPrice;
	public string encryptedRunesPrice;
	
	public static string key = "bBdfT#!@3";
	// hashCode for quick searching
	public static int GetHashKey(int InGrade, int InEnchant, byte InTranscendValue)
	{
		// Packs grade, enchant and transcend into one int. For example, grade 5, enchant 12 and
		// transcend 3 give 50000 + 1200 + 3 = 51203. Different triples get different keys only
		// while InEnchant and InTranscendValue stay within 0 to 99: grade 0, enchant 0, transcend
		// 100 gives 100, the same as grade 0, enchant 1, transcend 0.
		return(InGrade * 10000 + InEnchant * 100 + InTranscendValue);
	}
	
	/// <summary>
	/// Both prices decrypt with the same static key and are parsed with int.Parse.
	/// </summary>
	public int GoldPrice{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedGoldPrice, key));}}
	public int RunesPrice{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedRunesPrice, key));}}
}

/// <summary>
/// Price row keyed the same way as ResItemEnchantPrice.
/// </summary>
[Serializable]
public class ResItemPrice
{
	public int HashKey = 0;
	public string encryptedItemPrice;
	
	public static string key = "sdfsdfs@!df";
	// hashCode for quick searching
	public static int GetHashKey(int InGrade, int InEnchant, byte InTranscendValue)
	{
		// Same packing as ResItemEnchantPrice.GetHashKey, so a given triple yields the same key in
		// both tables.
		return(InGrade * 10000 + InEnchant * 100 + InTranscendValue);
	}
	
	public int ItemPrice{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedItemPrice, key));}}
}

/// <summary>
/// Smelt cost per grade. grade is plain text parsed on each read, and only the cost is decrypted.
/// </summary>
[Serializable]
public class ResItemSmeltInfo
{
	public static string key = "gfkew2$";
	public string grade;
	public string encryptedEquipmentCost;
	
	public int Grade {get{return int.Parse(grade);}}
	public int EquipmentCost {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedEquipmentCost, key));}}
}


/// <summary>
/// Badge row: grade is plain text parsed on each read, while smelt cost and sell price decrypt with
/// the class key.
/// </summary>
[Serializable]
public class BadgeRes
{
	public static string key = "fsdfdsfdsf";
	public int index = 0;
	public byte classType = 0;
	public string grade;
	public string encryptedBadgeSmeltCost;
	public string encryptedBadgeSellPrice;
	public string eventMarkIcon;
	
	public int Grade {get{return int.Parse(grade);}}
	public int BadgeSmeltCost {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedBadgeSmeltCost, key));}}
	public int BadgeSellPrice {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedBadgeSellPrice, key));}}
}

/// <summary>
/// Six min and max values per grade, all decrypted with one class key and exposed as separate
/// numbered properties rather than an array.
/// </summary>
[Serializable]
public class ResItemDivInfo
{
	public static string key = "nkhot#12";
	public string encryptedMinValueGrade01;
	public string encryptedMinValueGrade02;
	public string encryptedMinValueGrade03;
	public string encryptedMinValueGrade04;
	public string encryptedMinValueGrade05;
	public string encryptedMinValueGrade06;
	public string encryptedMaxValueGrade01;
	public string encryptedMaxValueGrade02;
	public string encryptedMaxValueGrade03;
	public string encryptedMaxValueGrade04;
	public string encryptedMaxValueGrade05;
	public string encryptedMaxValueGrade06;
	
	public int MinItemDivGrade01	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade01, key));}}
	public int MinItemDivGrade02	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade02, key));}}
	public int MinItemDivGrade03	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade03, key));}}
	public int MinItemDivGrade04	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade04, key));}}
	public int MinItemDivGrade05	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade05, key));}}
	public int MinItemDivGrade06	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade06, key));}}
	
	public int MaxItemDivGrade01	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade01, key));}}
	public int MaxItemDivGrade02	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade02, key));}}
	public int MaxItemDivGrade03	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade03, key));}}
	public int MaxItemDivGrade04	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade04, key));}}
	public int MaxItemDivGrade05	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade05, key));}}
	public int MaxItemDivGrade06	{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade06, key));}}
}

/// <summary>
/// Only MinValue and MaxValue are decrypted; TargetEnchant just returns the plain enchant field.
/// </summary>
[Serializable]
public class ResTranscendItemDivInfo
{
	public static string key = "fdsfsdfvb##";
	public string encryptedMinValue;
	public string encryptedMaxValue;
	public int 	enchant;
	
	public int MinValue		{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValue, key));}}
	public int MaxValue		{get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValue, key));}}
	public int TargetEnchant	{get{return enchant;}}
}


/// <summary>
/// All six values decrypt with one class key; classType stays plain.
/// </summary>
[Serializable]
public class ResBadgeEnchantInfo
{
	public static string key = "qowlwjdqh";
	public string encryptedEnchantGrade;
	public string encryptedBadgeGrade;
	public string encryptedBadgeEnchantPoint1;
	public string encryptedBadgeEnchantPoint2;
	public string encryptedNeedGold;
	public string encryptedMaxEnchantPoint;
	public byte classType = 0;

	public int EnchantGrade {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedEnchantGrade, key));}}
	public int BadgeGrade {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedBadgeGrade, key));}}
	public int BadgeEnchantPoint1 {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedBadgeEnchantPoint1, key));}}
	public int BadgeEnchantPoint2 {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedBadgeEnchantPoint2, key));}}
	public int NeedGold {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedNeedGold, key));}}
	public int MaxEnchantPoint {get{return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxEnchantPoint, key));}}
}

/// <summary>
/// Plain int counts, one for each hero grade 4, 5 and 6, for summon stones and for resummon gems.
/// </summary>
[Serializable]
public class ResSummonStoneNeeds
{
	public static string key = "fmvme1";
	public int SummonStoneHeroGrade4;
	public int SummonStoneHeroGrade5;
	public int SummonStoneHeroGrade6;
	public int ResummonGemHeroGrade4;
	public int ResummonGemHeroGrade5;
	public int ResummonGemHeroGrade6;
}

/// <summary>
/// Quest row in plain fields; bComplete and bIsNew are flags held on the row itself.
/// </summary>
[Serializable]
public class ResQuest
{
	public float fVersionNum;
	public int Index;
	public int Level;
	public int Qualification;
	public ERwardType RewardType;
	public int RewardCount;
	public string Desc;
	public bool bComplete;
	public bool bIsNew;
	public int Category;
	public int Type;
	public EQuestType QuestType;

	public enum ERwardType
	{
		Jewel,
		Heart,
		Gold,
		Relic,
		MagicPowder,
		Message
	}

	public enum EQuestType
	{
		Normal,
		Day,
		Week,
		QEvent,
		SQEvent,
		/// <summary>
		/// StoryQuest is pinned to 11, leaving 5 to 10 unnamed, so stored data must use 11 for
		/// story quests.
		/// </summary>
		StoryQuest = 11
	}
}

/// <summary>
/// Adds action and progress fields to ResQuest and serializes them together with the base fields.
/// </summary>
[Serializable]
public class ResStoryQuest : ResQuest
{
	public int ActionIndex;
	public int CurrentQualification;
	public string QuestContentDesc;
	public string IconName;
	public bool bGainedReward;
}

[Serializable]
public class ResMessage
{
	public int Category;
	public int Type;
	public int ItemIndex;
	public EIconName IconName;
	public string Body;
	
	public enum ECategory
	{
		None,
		HeroBattle,
		TowerDefence,
		GuildRaid,
		FriendHeart,
		AntiqueMode,
		GuildMaster,
		System,
		FriendInvite,
		GuildRaidMember,
		FriendRecomend,
		DailyCheck,
		TutorialMsg,
		/// <summary>
		/// FriendMentee is 19 and HeroMaxLevelComplete is 31. Numbers in between can still be cast
		/// to ECategory but match no named member.
		/// </summary>
		FriendMentee = 19,
		HeroMaxLevelComplete = 31
	}
	
	public enum EIconName
	{
		System,
		User
	}
}

/// <summary>
/// Shop entry with no encrypted fields. Its ECashType is reused by ResShopPackage and
/// ResTreasureStore.
/// </summary>
[Serializable]
public class ResShop
{
	public int Index;
	public int FirstBuyLink;
	public string IxriniaID;
	public int Category;
	public string Name;
	public ECashType CashType;
	public float Price;
	public float DiscountPrice;
	public string ShopEventType;
	public int ItemIndex;
	public bool bIsSell;
	public int VIPPoint;
	public string IconName;
	public string ItemDesc;
	public EBuyType BuyType;
	public int LinkedIndex;
	public int FreeTimeIndex;
	public bool bCanBuy;
	public int AddCrystal;
	public byte Priority;
	
	public enum ECashType
	{
		Jewel,
		Gold,
		Heart,
		Cash,
		ETime,
		GuildCoin
	}
	
	public enum EBuyType
	{
		Hero,
		Item,
		Gold,
		Battle,
		Exp,
		Shout,
		Nickname,
		Guildname,
		Guildheart,
		Key,
		Jewel,
		Magicpowder,
		Package,
		Hammer,
		AutoStart,
		RelicTicket,
		Badge,
		ChooseStone,
		MonthlyCard,
		CostumeItem,
		GuildCoin,
		Runes,
		JewelPoint
	}

	/// <summary>
	/// Coin aliases EBuyType.Hero, so its value is 0.
	/// </summary>
	public enum eBuyType { Coin = EBuyType.Hero }
}

/// <summary>
/// Package row referencing four shop ids through ShopID01 to ShopID04.
/// </summary>
[Serializable]
public class ResShopPackage
{
	public ResShop.ECashType CashType;
	public int Index;
	public string LocPackName;
	public int ShopID01;
	public int ShopID02;
	public int ShopID03;
	public int ShopID04;
	public bool bIsSell;
	public int Price;
}

[Serializable]
public class ResTreasureStore
{
	public int Index;
	public int SlotIndex;
	public int ItemIndex;
	public ResShop.ECashType CashType;
	public int Price;
	public int DiscountPrice;
	public bool bIsSell;
}

/// <summary>
/// Event buff row with plain int start and end times.
/// </summary>
[Serializable]
public class ResEventBuff
{
	public int Index;
	public int BuffIndex;
	public int StartTime;
	public int EndTime;
	public string TimeDesc;
	public string ImageSource;
}

/// <summary>
/// Global buff row. Index decrypts with the const Key, while values, image and description use this
/// row's encryptedIndex text as key, as in ResItemStataus.
/// </summary>
[Serializable]
public class ResGlobalBuff
{
	public const string Key = "@3dfkj#@$";
	
	public string encryptedIndex;
	public string BuffName;
	public EBuffType BuffType;
	public EUseType UseType;
	public string encryptedValue1;
	public string encryptedValue2;
	public string encryptedValue3;
	public string encryptedBuffImage;
	public string encryptedBuffDesc;

	public int Index { get { return Int32.Parse(Utility.AES.AESDecrypt128(encryptedIndex, Key));} }
	/// <summary>
	/// Floats are parsed with InvariantCulture, so '.' is the decimal separator on every locale.
	/// </summary>
	public float Value1 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue1, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Value2 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue2, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public float Value3 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue3, encryptedIndex), System.Globalization.CultureInfo.InvariantCulture);} }
	public string BuffImage { get { return Utility.AES.AESDecrypt128(encryptedBuffImage, encryptedIndex);} }
	public string BuffDesc { get { return Utility.AES.AESDecrypt128(encryptedBuffDesc, encryptedIndex);} }
	
	public enum EBuffType
	{
		BattleSpeedUp,
		HeroExpUp,
		AtkUp,
		AtkSpeedUp,
		ArmorUp,
		HpUp,
		CriticalUp,
		CrirateUp,
		ItemGetUp,
		GoldGetUp,
		RelicUp,
		StoryModeUp,
		KeyDescrease,
		Megaphone,
		GoldSale,
		Hero1Sale,
		Hero10Sale,
		Hero1n10Sale,
		Item1Sale,
		Item10Sale,
		Item1n10Sale,
		HeroEnchantSale,
		ItemEnchantSale,
		EventProduct_Sell,
		Heroitem_EnchantSale,
		AutoBattle,
		Conquer1,
		Conquer2
	}
	
	public enum EUseType
	{
		GuildBox,
		Shop,
		Domination,
		Event,
		Conquer,
		Etc,
		Simple
	}

	/// <summary>
	/// Alias constant that lets IncreaseSpeed be written in place of BattleSpeedUp.
	/// </summary>
	public static class BuffEffectType { public const EBuffType IncreaseSpeed = EBuffType.BattleSpeedUp; }
}

/// <summary>
/// Only MapIndex is encrypted; Index and the other fields are plain.
/// </summary>
[Serializable]
public class ResInfinite
{
	public const string Key = "tiefn#ijg";
	public string encryptedMapIndex;
	public int Index;
	public string ItemName;
	public string IconName;
	public EGiftType GiftType;

	public int MapIndex{ get { return Int32.Parse(Utility.AES.AESDecrypt128(encryptedMapIndex, Key)); } }
	
	public enum EGiftType
	{
		/// <summary>
		/// Hero is pinned to 0, and the following members take 1 to 4.
		/// </summary>
		Hero = 0,
		Item,
		Gold,
		Crystal,
		Badge,
	}
}

/// <summary>
/// Account limits held as plain ints, with no decryption.
/// </summary>
[Serializable]
public class ResAccountInfo
{
	public int Exp_Accrue;
	public int KeyMax;
	public int HeartMax;
	public string StrGuide;
	public int MaxHeroInvenCount;
	public int MaxItemInvenCount;
}
