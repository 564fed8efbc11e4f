/*
 * Loads JSON tables from Resources/Tables by name the first time they are asked for, keeps each
 * deserialized list, and answers lookups from them. Table is the single loader and cache. Index
 * builds an int-keyed dictionary once for the most-used tables, and Find returns null on a miss.
 * Other getters scan the cached list with Find (first match), FindLast or FindAll. Rule reads
 * named float arrays from the first row of the Rules table, and At reads one value from such an
 * array by clamped position. A missing table becomes an empty list, so lookups yield null, 0, -1
 * or a default object rather than throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

// 데이터 테이블(Resources/Tables/*.json)을 처음 쓸 때 한 번 읽어 두고 찾아 준다
public class ResouceManager : Singleton<ResouceManager>
{
	/// <summary>
	/// Each member's numeric value is its own number, so casting to int gives 5, 10, 15 or 20.
	/// </summary>
	public enum EMaxEnchant
	{
		Default = 5,
		Transcend1st = 10,
		Transcend2nd = 15,
		ImmortalTranscend = 20
	}

	public int ImmortalChangeGold;
	public int ImmortalChangeCoolTimeDay;

	/// <summary>
	/// Maps a table name to its boxed List&lt;T&gt;; each name must always be requested with the
	/// same T, or the cast in Table fails.
	/// </summary>
	Dictionary<string, object> m_Tables = new Dictionary<string, object>();
	/// <summary>
	/// These index dictionaries stay null until their first lookup builds them.
	/// </summary>
	Dictionary<int, ResCreature> m_Creatures;
	Dictionary<int, ResSkill> m_Skills;
	Dictionary<int, ResMap> m_Maps;
	Dictionary<int, ItemRes> m_Items;
	Dictionary<int, ResShop> m_Shops;
	Dictionary<int, ResGlobalBuff> m_GlobalBuffs;
	Dictionary<int, ResItemStataus> m_ItemStatus;

	public static List<T> LoadTable<T>(string name)
	{
		// A missing asset gives an empty list, which Table then caches, so the load is not
		// retried.
		TextAsset asset = Resources.Load<TextAsset>("Tables/" + name);
		if (asset == null)
			return new List<T>();

		// JSON text "null" deserializes to null; the fallback keeps the result non-null.
		return JsonConvert.DeserializeObject<List<T>>(asset.text) ?? new List<T>();
	}

	List<T> Table<T>(string name)
	{
		object table;
		// Only the first request for a name touches Resources; later requests reuse the cached
		// list, even an empty one.
		if (!m_Tables.TryGetValue(name, out table))
		{
			table = LoadTable<T>(name);
			m_Tables[name] = table;
		}
		return (List<T>)table;
	}

	Dictionary<int, T> Index<T>(ref Dictionary<int, T> dic, string name, Func<T, int> key)
	{
		// The dictionary is built only once; if two rows share a key, the later row in the table
		// wins.
		if (dic == null)
		{
			dic = new Dictionary<int, T>();
			foreach (T row in Table<T>(name))
				dic[key(row)] = row;
		}
		return dic;
	}

	static T Find<T>(Dictionary<int, T> dic, int key) where T : class
	{
		T row;
		return dic.TryGetValue(key, out row) ? row : null;
	}

	public static void ForceDelete()
	{
		// Destroys the singleton's GameObject, together with every cached table, and clears the
		// static reference.
		if (s_Instance != null)
		{
			Destroy(s_Instance.gameObject);
			s_Instance = null;
		}
	}

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
		// Builds the creature and shop indices up front so the first lookups do not pay for
		// parsing.
		GetCreatureDic();
		GetResShopDic();
	}

	// 규칙 값 (Rules.json : 이름 -> 값 목록)
	float[] Rule(string name)
	{
		float[] values;
		// The Rules table is a list whose first row is a dictionary from name to values; an
		// unknown name yields an empty array, which At turns into 0.
		return First<Dictionary<string, float[]>>("Rules").TryGetValue(name, out values) ? values : new float[0];
	}

	T First<T>(string name) where T : new()
	{
		List<T> list = Table<T>(name);
		// An empty table gives a fresh default instance, never null.
		return list.Count > 0 ? list[0] : new T();
	}

	static float At(float[] values, int index)
	{
		if (values.Length == 0)
			return 0;
		// The index is clamped into range: for {10, 20, 30}, index 5 gives 30 and index -1 gives
		// 10.
		return values[Mathf.Clamp(index, 0, values.Length - 1)];
	}

	public Dictionary<int, ResCreature> GetCreatureDic() { return Index(ref m_Creatures, "ResCreature", r => r.Index); }
	public ResCreature GetRes(int index) { return Find(GetCreatureDic(), index); }
	public ResSkill GetResSkill(int index) { return Find(Index(ref m_Skills, "ResSkill", r => r.Index), index); }
	/// <summary>
	/// Unlike the indexed tables, projectile rows are found by a linear scan, first match on
	/// iIndex.
	/// </summary>
	public ResProj GetResProj(int index) { return Table<ResProj>("ResProj").Find(r => r.iIndex == index); }
	public ResMap GetResMap(int index) { return Find(Index(ref m_Maps, "ResMap", r => r.Index), index); }
	public ItemRes GetResItem(int index) { return Find(Index(ref m_Items, "ItemRes", r => r.ItemID), index); }
	public ResItemStataus GetItemStatus(int index) { return Find(Index(ref m_ItemStatus, "ResItemStataus", r => r.Index), index); }
	public ResGlobalBuff GetResGlobalBuff(int index) { return Find(Index(ref m_GlobalBuffs, "ResGlobalBuff", r => r.Index), index); }
	public Dictionary<int, ResShop> GetResShopDic() { return Index(ref m_Shops, "ResShop", r => r.Index); }
	public ResShop GetResShop(int index) { return Find(GetResShopDic(), index); }

	public EffectResData GetResEffect(int index) { return Table<EffectResData>("EffectResData").Find(r => r.Index == index); }

	public List<ResMapTip> GetMapTip(int tipID) { return Table<ResMapTip>("ResMapTip").FindAll(r => r.TipID == tipID); }
	public ResChapter GetResChapter(int index) { return Table<ResChapter>("ResChapter").Find(r => r.iIndex == index); }
	public int GetChapterCount() { return Table<ResChapter>("ResChapter").Count; }
	public ResInfinite GetResInfinite(int stage) { return Table<ResInfinite>("ResInfinite").Find(r => r.Index == stage); }
	public ResMessage GetResMessage(int category, int type) { return Table<ResMessage>("ResMessage").Find(r => r.Category == category && r.Type == type); }
	public ResCostumeInfo GetCostumeInfo(int costumeID) { return Table<ResCostumeInfo>("ResCostumeInfo").Find(r => r.CostumeID == costumeID); }
	/// <summary>
	/// A charID of 0 returns every costume row.
	/// </summary>
	public List<ResCostumeInfo> GetCostumeInfoList(int charID = 0) { return Table<ResCostumeInfo>("ResCostumeInfo").FindAll(r => charID == 0 || r.CharID == charID); }
	public bool HasCostumeItem(int charID) { return GetCostumeInfoList(charID).Count > 0; }
	public bool IsCostumeItem(int resID) { ResCreature res = GetRes(resID); return res != null && res.CharType == ResCreature.eCharacterType.Costume; }
	public ResShop GetResShopCostume(int productID) { return GetResShop(productID); }
	public int GetShopCategoryCostumeItem() { return (int)At(Rule("ShopCategoryCostume"), 0); }
	public ResOptionSkill GetOptionSkill(Utility.Game.EItemStatus status) { return Table<ResOptionSkill>("ResOptionSkill").Find(r => r.itemStatus == status); }
	public ResAntiqueSkill GetResAntiqueSkill(ResAntiqueSkill.ETag tag, ResCreature.eClassType type) { return Table<ResAntiqueSkill>("ResAntiqueSkill").Find(r => r.tag == tag && r.type == type); }
	public ResSkillPrice GetSkillEnchantPrice(int heroGrade, int enchantGrade) { return Table<ResSkillPrice>("ResSkillPrice").Find(r => r.HeroGrade == heroGrade && r.EnchantGrade == enchantGrade); }
	public ResSkillTree GetResSkillTree(int heroIndex, int skillLevel, int skillType) { return Table<ResSkillTree>("ResSkillTree").Find(r => r.HeroIndex == heroIndex && r.SkillLevel == skillLevel && r.SkillType == skillType); }
	public ResVipExp GetVIPExp(int level) { return Table<ResVipExp>("ResVipExp").Find(r => r.vipLevel == level); }
	/// <summary>
	/// Returns 0 when the table is empty.
	/// </summary>
	public int GetVIPMaxLevel() { int max = 0; foreach (ResVipExp r in Table<ResVipExp>("ResVipExp")) max = Math.Max(max, r.vipLevel); return max; }
	public List<string> GetVIPReward(int level) { return Table<ResVipReward>("ResVipReward").FindAll(r => r.vipLevel == level).ConvertAll(r => r.vipBenefit); }
	public ResDroiyanAttackBotInfo GetDroiyanAttackBotInfo(int rank) { return Table<ResDroiyanAttackBotInfo>("ResDroiyanAttackBotInfo").Find(r => r.BotRank == rank); }
	public ResDroiyanAttackMapButtonInfo GetDroiyanAttackMapButtonInfo(int step) { return Table<ResDroiyanAttackMapButtonInfo>("ResDroiyanAttackMapButtonInfo").Find(r => r.Step == step); }
	public int GetDroiyanAttackMaxStep() { return Table<ResDroiyanAttackMapButtonInfo>("ResDroiyanAttackMapButtonInfo").Count; }
	public int GetDroiyanAttackMaxStage() { return Table<ResDroiyanAttackMapButtonInfo>("ResDroiyanAttackMapButtonInfo").FindAll(r => r.Type == ResDroiyanAttackMapButtonInfo.EButtonType.EButton_Battle).Count; }
	/// <summary>
	/// FindLast picks the last row in table order with TryCount at or below tryCount. With rows in
	/// rising order 1, 3, 5 and tryCount 4, it picks 3; with no match it gives 0 gold.
	/// </summary>
	public int GetGoldOfChampLeagueRefreshList(int tryCount) { ResChampLeagueRefreshList row = Table<ResChampLeagueRefreshList>("ResChampLeagueRefreshList").FindLast(r => r.TryCount <= tryCount); return row != null ? row.NeedsGold : 0; }
	/// <summary>
	/// The first row of LotteryBox maps a group to its item list; an unknown group gives a new
	/// empty list.
	/// </summary>
	public List<int> GetLotteryListOfBox(int group) { List<int> list; return First<Dictionary<int, List<int>>>("LotteryBox").TryGetValue(group, out list) ? list : new List<int>(); }
	public List<ResNewbieReward> ListNewbieReward { get { return Table<ResNewbieReward>("ResNewbieReward"); } }
	public int NewbieStartLevel { get { return (int)At(Rule("NewbieStartLevel"), 0); } }

	// 몇 번째 전투 버튼인가
	public int GetDroiyanAttackBattleIndex(int step)
	{
		// Counts the battle buttons at or before step. If steps 1 and 3 are battles and step 2 is
		// not, step 3 gives 2.
		return Table<ResDroiyanAttackMapButtonInfo>("ResDroiyanAttackMapButtonInfo").FindAll(r => r.Step <= step && r.Type == ResDroiyanAttackMapButtonInfo.EButtonType.EButton_Battle).Count;
	}

	public string GetHiddenShaderName(string shaderName)
	{
		string hidden = shaderName + " Hidden";
		// Uses the " Hidden" variant only when Unity can find a shader by that name.
		return Shader.Find(hidden) != null ? hidden : shaderName;
	}

	public ResAccountInfo GetAccountLevelInfo(int level)
	{
		List<ResAccountInfo> list = Table<ResAccountInfo>("ResAccountInfo");
		// Row position stands for level, so level 1 reads list[0]; levels outside 1 to Count give
		// null.
		return (level >= 1 && level <= list.Count) ? list[level - 1] : null;
	}

	// 해당 레벨이 되기 위한 누적 경험치
	public float GetAccountExp(int level)
	{
		List<ResAccountInfo> list = Table<ResAccountInfo>("ResAccountInfo");
		if (list.Count == 0 || level <= 1)
			return 0;
		// Reads the row one level below: level 2 reads list[0]. Levels beyond the table clamp to
		// the last row.
		return list[Mathf.Min(level - 2, list.Count - 1)].Exp_Accrue;
	}

	public int GetExp(int level, bool bImmortal)
	{
		// The rule array also starts at level 2, so level 2 reads element 0, and At clamps high
		// levels to the last entry.
		return level <= 1 ? 0 : (int)At(Rule(bImmortal ? "ImmortalHeroExp" : "HeroExp"), level - 2);
	}

	public int GetHeroPrice(int grade, int enchant, int level)
	{
		// With HeroSellPrice {100, 200}, grade 2, enchant 5, level 10 and a per-level value of 5:
		// 200 × 1.5 + 50 = 350, truncated to int.
		return (int)(At(Rule("HeroSellPrice"), grade - 1) * (1 + enchant * 0.1f) + level * At(Rule("HeroSellPricePerLevel"), 0));
	}

	public int GetHeroEnchantPrice(int targetGrade, int materialGrade)
	{
		// A material grade below 1 counts as 1; a base of 100 with material grade 3 gives 300.
		return (int)(At(Rule("HeroEnchantPrice"), targetGrade - 1) * Mathf.Max(1, materialGrade));
	}

	ResHeroEnchantRule GetEnchantRule(int targetGrade, int materialGrade, int materialType)
	{
		return Table<ResHeroEnchantRule>("ResHeroEnchantRule").Find(r => r.TargetGrade == targetGrade && r.MaterialGrade == materialGrade && r.MaterialType == materialType);
	}

	public int GetEnchantPoint(int targetGrade, int materialGrade, int materialType)
	{
		ResHeroEnchantRule rule = GetEnchantRule(targetGrade, materialGrade, materialType);
		// No matching rule gives 0 points.
		return rule != null ? rule.Point : 0;
	}

	public int GetEnchantRate(int targetGrade, int materialGrade, int materialType)
	{
		ResHeroEnchantRule rule = GetEnchantRule(targetGrade, materialGrade, materialType);
		return rule != null ? rule.Rate : 0;
	}

	public ResHeroPlusOpenInfo GetHeroPlusOpenInfo(int grade, int repeat)
	{
		// Picks the last row in table order for this grade whose Repeat does not exceed repeat.
		return Table<ResHeroPlusOpenInfo>("ResHeroPlusOpenInfo").FindLast(r => r.CombineGrade == grade && r.Repeat <= repeat);
	}

	public int GetHeroPlusOpenPrice(int grade, int repeat)
	{
		ResHeroPlusOpenInfo info = GetHeroPlusOpenInfo(grade, repeat);
		return info != null ? info.NeedsPrice : 0;
	}

	public int GetItemPrice(float grade, float enchant, int transcend)
	{
		// Fractional grade and enchant are truncated before the key is built.
		int key = ResItemPrice.GetHashKey((int)grade, (int)enchant, (byte)transcend);
		ResItemPrice price = Table<ResItemPrice>("ResItemPrice").Find(r => r.HashKey == key);
		return price != null ? price.ItemPrice : 0;
	}

	public int GetEquipmentSmeltCost(float grade)
	{
		ResItemSmeltInfo info = Table<ResItemSmeltInfo>("ResItemSmeltInfo").Find(r => r.Grade == (int)grade);
		return info != null ? info.EquipmentCost : 0;
	}

	BadgeRes GetBadgeRes(int resID) { return Table<BadgeRes>("BadgeRes").Find(r => r.index == resID); }
	public int GetBadgeClassType(int resID) { BadgeRes res = GetBadgeRes(resID); return res != null ? res.classType : 0; }
	public int GetBadgeSellPrice(int resID) { BadgeRes res = GetBadgeRes(resID); return res != null ? res.BadgeSellPrice : 0; }
	public int GetBadgeSmeltCost(int resID) { BadgeRes res = GetBadgeRes(resID); return res != null ? res.BadgeSmeltCost : 0; }

	public ResBadgeEnchantInfo GetBadgeEnchantInfo(int heroEnchant, int badgeGrade, int classType)
	{
		return Table<ResBadgeEnchantInfo>("ResBadgeEnchantInfo").Find(r => r.EnchantGrade == heroEnchant && r.BadgeGrade == badgeGrade && r.classType == classType);
	}

	public int GetBadgeEnchantMaxPoint(int heroEnchant)
	{
		ResBadgeEnchantInfo info = Table<ResBadgeEnchantInfo>("ResBadgeEnchantInfo").Find(r => r.EnchantGrade == heroEnchant);
		return info != null ? info.MaxEnchantPoint : 0;
	}

	ResSummonStoneNeeds SummonStoneNeeds { get { return First<ResSummonStoneNeeds>("ResSummonStoneNeeds"); } }

	public int GetSummonStoneNeeds(int heroGrade)
	{
		ResSummonStoneNeeds needs = SummonStoneNeeds;
		// Grades up to 4 share the first field, grade 5 uses the second, and every higher grade
		// uses the third.
		return heroGrade <= 4 ? needs.SummonStoneHeroGrade4 : heroGrade == 5 ? needs.SummonStoneHeroGrade5 : needs.SummonStoneHeroGrade6;
	}

	public int GetResummonGemNeeds(int heroGrade)
	{
		ResSummonStoneNeeds needs = SummonStoneNeeds;
		return heroGrade <= 4 ? needs.ResummonGemHeroGrade4 : heroGrade == 5 ? needs.ResummonGemHeroGrade5 : needs.ResummonGemHeroGrade6;
	}

	public ResQuest GetResQuest(int index, int qualification) { return Table<ResQuest>("ResQuest").Find(r => r.Index == index && r.Qualification == qualification); }
	public List<ResQuest> GetResQuestRewardType(ResQuest.ERwardType type) { return Table<ResQuest>("ResQuest").FindAll(r => r.RewardType == type); }

	// 같은 퀘스트에서 주어진 조건 이하 중 가장 높은 단계
	public ResQuest GetPrevResQuest(int index, int qualification)
	{
		ResQuest prev = null;
		foreach (ResQuest r in Table<ResQuest>("ResQuest"))
			if (r.Index == index && r.Qualification <= qualification && (prev == null || prev.Qualification < r.Qualification))
				prev = r;
		return prev;
	}

	public int GetQuestNum()
	{
		HashSet<int> set = new HashSet<int>();
		foreach (ResQuest r in Table<ResQuest>("ResQuest"))
			set.Add(r.Index);
		return set.Count;
	}

	public ResStoryQuest GetResStoryQuest(int content, int qualification) { return Table<ResStoryQuest>("ResStoryQuest").Find(r => r.Index == content && r.Qualification == qualification); }
	public List<ResStoryQuest> GetResStoryQuestItem(int content) { return Table<ResStoryQuest>("ResStoryQuest").FindAll(r => r.Index == content); }

	public Dictionary<int, string> GetResStoryQuestContent()
	{
		Dictionary<int, string> dic = new Dictionary<int, string>();
		foreach (ResStoryQuest r in Table<ResStoryQuest>("ResStoryQuest"))
			if (!dic.ContainsKey(r.Index))
				dic.Add(r.Index, r.QuestContentDesc);
		return dic;
	}

	public List<int> GetResStoryQuestContentIndex() { return new List<int>(GetResStoryQuestContent().Keys); }

	public ResEventBuff GetCurrentEventData(DateTime now)
	{
		int hour = now.Hour;
		// A row matches when StartTime ≤ hour < EndTime, so 9 to 12 covers 9:00 through 11:59.
		return Table<ResEventBuff>("ResEventBuff").Find(r => r.StartTime <= hour && hour < r.EndTime);
	}

	public void ResetShopCostumeData()
	{
		foreach (ResShop shop in GetResShopDic().Values)
			if (shop.BuyType == ResShop.EBuyType.CostumeItem)
				shop.bCanBuy = true;
	}

	public List<int> GetSoulMasterHeroSkillList(int heroIndex)
	{
		return Table<ResSoulMasterHeroSkillList>("ResSoulMasterHeroSkillList").FindAll(r => r.HeroIndex == heroIndex).ConvertAll(r => r.SkillIndex);
	}

	public int GetSkillTreeLevel(int heroIndex, int skillIndex)
	{
		// Finds the first tree row of the hero that lists the skill in any of its five slots; with
		// no such row it returns 0.
		ResSkillTree tree = Table<ResSkillTree>("ResSkillTree").Find(r => r.HeroIndex == heroIndex && (r.SkillIndex01 == skillIndex || r.SkillIndex02 == skillIndex || r.SkillIndex03 == skillIndex || r.SkillIndex04 == skillIndex || r.SkillIndex05 == skillIndex));
		return tree != null ? tree.SkillLevel : 0;
	}

	ResWeeklyDungeonInfo GetWeeklyDungeon(int bossType, int difficulty) { return Table<ResWeeklyDungeonInfo>("ResWeeklyDungeonInfo").Find(r => r.BossType == bossType && r.Difficulty == difficulty); }
	/// <summary>
	/// -1 means no dungeon row for that boss and difficulty.
	/// </summary>
	public int GetWeeklyDungeonMapIndex(int bossType, int difficulty) { ResWeeklyDungeonInfo info = GetWeeklyDungeon(bossType, difficulty); return info != null ? info.MapIndex : -1; }
	public ItemRes GetWeeklyRewardItem(int bossType, int difficulty) { ResWeeklyDungeonInfo info = GetWeeklyDungeon(bossType, difficulty); return info != null ? GetResItem(info.RewardItem) : null; }

	public int GetWeeklyDungeonReviveCost(int bossType, int difficulty)
	{
		ResWeeklyDungeonInfo info = Table<ResWeeklyDungeonInfo>("ResWeeklyDungeonInfo").Find(r => r.Difficulty == difficulty);
		return info != null ? info.ReviveCost : 0;
	}

	public int GetEventDungeonMapIndex(int difficulty) { ResEventDungeon info = Table<ResEventDungeon>("ResEventDungeon").Find(r => r.Difficulty == difficulty); return info != null ? info.MapIndex : -1; }
	public bool IsEventDungeonMap(int mapIndex) { return Table<ResEventDungeon>("ResEventDungeon").Exists(r => r.MapIndex == mapIndex); }

	public float GetTimeAttackBonusTime(int campType, int stage)
	{
		ResTimeAttack row = Table<ResTimeAttack>("ResTimeAttack").Find(r => r.Type == campType && r.Stage == stage);
		return row != null ? row.BonusTime : 0;
	}

	public int GetTimeAttackMaxLayer()
	{
		int max = 0;
		foreach (ResTimeAttack r in Table<ResTimeAttack>("ResTimeAttack"))
			max = Math.Max(max, r.Stage);
		return max;
	}

	public List<int> GetTowerAttackMapList(int campType, int campLevel)
	{
		return Table<ResSCModeInfo>("ResSCModeInfo").FindAll(r => r.CampType == campType && r.Level == campLevel).ConvertAll(r => r.MapIndex);
	}

	public int GetTowerAttackMaxLayer()
	{
		int max = 0;
		foreach (ResSCModeInfo r in Table<ResSCModeInfo>("ResSCModeInfo"))
			max = Math.Max(max, r.Level);
		return max;
	}

	// 로비와 친구 방문에서 보여 주는 영웅 모델
	public GameObject Create3DModel(int resID, HeroInfo info, int variant)
	{
		ResCreature res = GetRes(resID);
		if (res == null)
			return null;

		string path = res.ResModelPath;
		// A costume replaces the model path only when its ID also resolves to a creature row.
		if (info != null && info.CostumeID > 0 && GetRes(info.CostumeID) != null)
			path = GetRes(info.CostumeID).ResModelPath;
		// A variant of 2 turns the path P into P_2.
		if (variant > 0)
			path += "_" + variant;

		UnityEngine.Object prefab = Resources.Load(path);
		// Falls back to the base model path, without costume or variant, when the chosen prefab is
		// missing.
		if (prefab == null)
			prefab = Resources.Load(res.ResModelPath);
		// Each call instantiates a new copy, which the caller owns.
		GameObject model = UnityEngine.Object.Instantiate(prefab) as GameObject;
		model.name = res.Name;
		return model;
	}
}
