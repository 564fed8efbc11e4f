using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// <para>
/// Droiyan Attack 게임 룰 적용을 위한 데이터
/// </para>
/// <para>스테이지 진입전 필요한 데이터 세팅후 스테이지 진입시키고 BattleSystem에 룰 오브젝트 생성후</para>
/// <para>해당 데이터를 갖다 사용(죽은 영웅 제외)하고 스테이지 리줄트에서 죽은 영웅 데이터 상속시키고 데이터 클리어 시킴</para>
/// </summary>
public class DroiyanAttackGameRuleInfo
{
	private static ArenaFormationTable.EFormationType CurrentFormationIndex; // 현재 적용된 포메이션
	private static ArenaFormationTable.EFormationType CurrentEnemyFormationIndex; // 현재 적용된 상대포메이션

	/// <summary>
	/// InitData runs its body only once, while this flag is false. ClearData leaves it true, so
	/// later InitData calls reset nothing.
	/// </summary>
	private static bool				bInitData = false;

	// 배치된 영웅
	private class HeroState
	{
		public string	HeroUID;		// 고유 ID
		public bool		IsDead;			// 죽었는가
		public bool		PartySynergy;	// 같은 팀 웅반 판단 여부

		// 생성자
		public HeroState()
		{
			HeroUID = string.Empty;
			IsDead = false;
			PartySynergy = false;
		}

		public void ClearData()
		{
			HeroUID = string.Empty;
			IsDead = false;
			PartySynergy = false;
		}
	}

	/// <summary>
	/// Five fixed slots, indexed 0–4. UpdatePartySynergy and GetPartySynergy read the slots without
	/// null checks, so they assume InitData has already filled every slot.
	/// </summary>
	private static HeroState[] CurrentHeroInDeck = new HeroState[5]; // 현재 배치된 영웅

	private static HeroState[] EnemyHeroInDeck = new HeroState[5]; // 현재 상대 배치된 영웅

	/// <summary>
	/// Keyed by hero UID. Only the first HeroInfo added for a UID is kept; later adds with the same
	/// UID are ignored.
	/// </summary>
	private static Dictionary<string, HeroInfo> DicDiedHeros = new Dictionary<string, HeroInfo>(); // 죽은 영웅 데이터(고유 ID, 영웅 정보) 영웅 사용 기력에 영향이 있어 이를 유지


	/// <summary>
	/// DroiyanAttackGameRuleInfo 클래스 데이터 초기화
	/// </summary>
	public static void InitData()
	{
		if (bInitData)
			return;

		CurrentFormationIndex = ArenaFormationTable.EFormationType.Normal;
		CurrentEnemyFormationIndex = ArenaFormationTable.EFormationType.Normal;

		DicDiedHeros.Clear();

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			HeroState cState = new HeroState();
			CurrentHeroInDeck[i] = cState;
		}

		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			HeroState cState = new HeroState();
			EnemyHeroInDeck[i] = cState;
		}

		bInitData = true;
	}

	/// <summary>
	/// 전투 진입시 파티에 추가
	/// </summary>
	/// <param name="deckIndex"></param>
	/// <param name="UID"></param>
	public static void AddHeroInDeck(int deckIndex, string UID)
	{
		// A deckIndex outside 0–4 changes no slot, but synergy is still recomputed.
		if (!bInitData)
			InitData();

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (deckIndex == i)
			{
				CurrentHeroInDeck[i].HeroUID = UID;
				CurrentHeroInDeck[i].IsDead = false;
				CurrentHeroInDeck[i].PartySynergy = false;
				break;
			}
		}

		// One hero's synergy depends on who else is in the deck, so every slot is re-evaluated
		// after any change.
		UpdatePartySynergy();
	}

	/// <summary>
	/// <para>
	/// 전투 파티에서 제외
	/// </para>
	/// <para>phc -> server</para>
	/// </summary>
	/// <param name="UID"></param>
	public static void DeleteHeroInDeck(string UID)
	{
		// On the very first call this only initialises the deck, which is then empty, so there is
		// nothing to remove.
		if (!bInitData)
		{
			InitData();
			return;
		}

		if (string.IsNullOrEmpty(UID))
			return;


		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			// Only the first slot holding this UID is cleared.
			if (string.Equals(CurrentHeroInDeck[i].HeroUID, UID))
			{
				CurrentHeroInDeck[i].ClearData();
				break;
			}
		}

		UpdatePartySynergy();
	}

	/// <summary>
	/// 해당 슬롯에 배치된 영웅의 UID 반환
	/// </summary>
	/// <param name="slotIndex"></param>
	public static string GetHeroUIDInDeck(int slotIndex)
	{
		if (!bInitData)
		{
			InitData();
			return string.Empty;
		}

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (slotIndex == i)
				return CurrentHeroInDeck[i].HeroUID;
		}

		return string.Empty;
	}

	/// <summary>
	/// 선택된 UID가 몇번째 슬롯에 있는지 반환
	/// </summary>
	public static int GetSlotIndexInDeck(string UID)
	{
		if (!bInitData)
		{
			InitData();
			return -1;
		}

		if (string.IsNullOrEmpty(UID))
			return -1;

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (string.Equals(UID, CurrentHeroInDeck[i].HeroUID))
				return i;
		}

		return -1;
	}

	public static bool IsExitHeroInDeck(string UID)
	{
		if (!bInitData)
		{
			InitData();
			return false;
		}

		if (string.IsNullOrEmpty(UID))
			return false;

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (string.Equals(UID, CurrentHeroInDeck[i].HeroUID))
				return true;
		}

		return false;
	}

	/// <summary>
	/// 비어있는 덱인가
	/// </summary>
	public static bool IsEmptyParty()
	{
		if (!bInitData)
		{
			InitData();
			return true;
		}

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			// A slot counts only if it has a UID and the account still returns a hero for it. A
			// stale UID counts as empty.
			if (!string.IsNullOrEmpty(CurrentHeroInDeck[i].HeroUID) && Singleton<AccountInfo>.instance.GetHero(CurrentHeroInDeck[i].HeroUID) != null)
				return false;
		}

		return true;
	}

	/// <summary>
	/// 파티가 가득 차있는가
	/// </summary>
	public static bool IsFullParty()
	{
		if (!bInitData)
		{
			InitData();
			return false;
		}

		int _fullCount = 0;

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (!string.IsNullOrEmpty(CurrentHeroInDeck[i].HeroUID) && Singleton<AccountInfo>.instance.GetHero(CurrentHeroInDeck[i].HeroUID) != null)
				_fullCount++;
		}

		// Full means all five slots hold heroes the account owns. Dead heroes still count.
		return _fullCount >= CurrentHeroInDeck.Length ? true : false;
	}

	/// <summary>
	/// <para>
	/// 죽은 영웅 여부
	/// </para>
	/// <para>죽은 영웅 리스트에서 해당 영웅 체크</para>
	/// </summary>
	/// <param name="UID"></param>
	public static bool IsDiedHero(string UID)
	{
		// Checks the died-hero dictionary, not the IsDead flag in the deck.
		if (string.IsNullOrEmpty(UID))
			return false;

		if (DicDiedHeros.ContainsKey(UID))
			return true;

		return false;
	}

	/// <summary>
	/// 죽은 영웅 리스트에 추가
	/// </summary>
	/// <param name="hInfo"></param>
	public static void AddDiedHeroList(HeroInfo hInfo)
	{
		if (hInfo == null)
			return;

		if (string.IsNullOrEmpty(hInfo.UID))
			return;

		if (!DicDiedHeros.ContainsKey(hInfo.UID))
			DicDiedHeros.Add(hInfo.UID, hInfo);
	}

	/// <summary>
	/// <para>
	/// PHC 전용
	/// </para>
	/// <para>전투 파티에 영웅 사망 정보 추가</para>
	/// </summary>
	/// <param name="hInfo"></param>
	public static void SetDiedHeroInDeck(HeroInfo hInfo)
	{
		if (hInfo == null)
			return;

		if (string.IsNullOrEmpty(hInfo.UID))
			return;

		// Every slot holding this UID is marked dead. The hero is added to the dictionary only if
		// it is in the deck, unlike AddDiedHeroList.
		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			HeroState state = CurrentHeroInDeck[i];

			if (state == null)
				continue;

			if (string.Equals(hInfo.UID, state.HeroUID))
			{
				state.IsDead = true;

				if (!DicDiedHeros.ContainsKey(hInfo.UID))
					DicDiedHeros.Add(hInfo.UID, hInfo);
			}
		}
	}

	/// <summary>
	/// 적군 사망한 숫자
	/// </summary>
	public static int GetCountEnemyDied()
	{
		int _DiedCount = 0;

		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			HeroState state = EnemyHeroInDeck[i];

			if (state == null)
				continue;

			if (state.IsDead)
				_DiedCount++;
		}

		return _DiedCount;
	}

	/// <summary>
	/// PHC 전용 
	/// </summary>
	/// <param name="inDeck"></param>
	/// <param name="hInfo"></param>
	public static void AddEnemydHero(int inDeck, HeroInfo hInfo)
	{
		if (hInfo == null)
			return;

		// Only the UID is written; the slot's IsDead is kept. An index outside 0–4 is ignored.
		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			if (inDeck == i)
			{
				HeroState state = EnemyHeroInDeck[i];

				if (state != null)
				{
					state.HeroUID = hInfo.UID;
				}


				break;
			}
		}
	}

	/// <summary>
	/// 상대 영웅 사망 여부 설정
	/// </summary>
	public static void SetEnemydHero(string UID, bool isDead)
	{
		if (string.IsNullOrEmpty(UID))
			return;

		bool bReSult = false;

		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			HeroState state = EnemyHeroInDeck[i];

			if (state != null && string.Equals(UID, state.HeroUID))
			{
				state.IsDead = isDead;
				bReSult = true;
				break;
			}
		}
	}

	/// <summary>
	/// 상대가 죽었는가
	/// </summary>
	/// <param name="inDeck"></param>
	public static bool IsDeadEnemy(int inDeck)
	{
		// An index outside 0–4, or a slot not yet created, reports not dead.
		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			if (inDeck == i)
			{
				HeroState state = EnemyHeroInDeck[i];

				if (state != null)
					return state.IsDead;
			}
		}

		return false;
	}

	public static bool IsDeadEnemy(string UID)
	{
		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			HeroState state = EnemyHeroInDeck[i];

			if (state != null && string.Equals(UID, state.HeroUID))
				return state.IsDead;
		}

		return false;
	}

	/// <summary>
	/// 상대 전투 정보 리셋
	/// </summary>
	public static void ClearEnemyData()
	{
		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			if (EnemyHeroInDeck[i] != null)
				EnemyHeroInDeck[i].ClearData();
		}
	}

	/// <summary>
	/// 죽은 영웅 리스트 리셋
	/// </summary>
	public static void ClearDiedHeroListData()
	{
		DicDiedHeros.Clear();
	}

	/// <summary>
	/// 모든 전투 관련 정보 리셋
	/// </summary>
	public static void ClearData()
	{
		// Resets only the player's formation; the enemy formation keeps its value.
		CurrentFormationIndex = ArenaFormationTable.EFormationType.Normal;

		DicDiedHeros.Clear();

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			if (CurrentHeroInDeck[i] != null)
				CurrentHeroInDeck[i].ClearData();
		}

		for (int i = 0; i < EnemyHeroInDeck.Length; i++)
		{
			if (EnemyHeroInDeck[i] != null)
				EnemyHeroInDeck[i].ClearData();
		}
	}

	/// <summary>
	/// 현재 포메이션
	/// </summary>
	/// <param name="eType"></param>
	public static void SetCurrentFormation(ArenaFormationTable.EFormationType eType)
	{
		CurrentFormationIndex = eType;
	}

	public static ArenaFormationTable.EFormationType GetCurrentFormation()
	{
		return CurrentFormationIndex;
	}

	/// <summary>
	/// 현재 적군 포메이션
	/// </summary>
	/// <param name="eType"></param>
	public static void SetCurrentEnemyFormation(ArenaFormationTable.EFormationType eType)
	{
		CurrentEnemyFormationIndex = eType;
	}

	public static ArenaFormationTable.EFormationType GetCurrentEnemyFormation()
	{
		return CurrentEnemyFormationIndex;
	}

	/// <summary>
	/// 웅반 체크
	/// </summary>
	public static void UpdatePartySynergy()
	{
		//0. 웅반 스킬 체크

		for (int i = 0; i < CurrentHeroInDeck.Length; i++)
		{
			// The flag is cleared first, so a partner who was removed or died no longer leaves it
			// set.
			CurrentHeroInDeck[i].PartySynergy = false;

			// Empty or dead slots never get synergy, and the inner loop skips them as partners
			// too.
			if (string.IsNullOrEmpty(CurrentHeroInDeck[i].HeroUID) || CurrentHeroInDeck[i].IsDead)
				continue;

			HeroInfo _heroInfo = Singleton<AccountInfo>.instance.GetHero(CurrentHeroInDeck[i].HeroUID);

			if (_heroInfo != null)
			{
				ResSkill _heroSkill = ResouceManager.instance.GetResSkill((int)_heroInfo.TreeSkillIndex);

				// Only a hero whose tree skill class is "Skill_unionpower2" can get synergy.
				// Param_1 and Param_2 are compared against partner character IDs.
				if (_heroSkill != null && string.Compare(_heroSkill.ClassName, "Skill_unionpower2") == 0)
				{
					for (int j = 0; j < CurrentHeroInDeck.Length; j++)
					{
						if (i == j)
							continue;

						if (string.IsNullOrEmpty(CurrentHeroInDeck[j].HeroUID) || CurrentHeroInDeck[j].IsDead)
							continue;

						HeroInfo _otherHeroInfo = Singleton<AccountInfo>.instance.GetHero(CurrentHeroInDeck[j].HeroUID);

						if (_otherHeroInfo == null)
							continue;

						int resCharID = _otherHeroInfo.ResID;

						ResCreature otherHeroCreature = ResouceManager.instance.GetRes(_otherHeroInfo.ResID);

						// A costume character is matched by GroudID instead of ResID. For example,
						// Param_1 = 101 matches a costume with ResID 5001 and GroudID 101.
						if (otherHeroCreature != null && otherHeroCreature.CharType == ResCreature.eCharacterType.Costume)
							resCharID = otherHeroCreature.GroudID;

						if (_heroSkill.Param_1 == resCharID || _heroSkill.Param_2 == resCharID)
						{
							CurrentHeroInDeck[i].PartySynergy = true;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 파티 웅반 체크
	/// </summary>
	/// <param name="Slot"></param>
	public static bool GetPartySynergy(int Slot)
	{
		// Out-of-range slots report no synergy.
		if (Slot >= CurrentHeroInDeck.Length || Slot < 0)
			return false;

		return CurrentHeroInDeck[Slot].PartySynergy;
	}
}
