using UnityEngine;
using System;
using Utility;

[System.Serializable]
public class ResWeeklyDungeonInfo
{
	/// <summary> 요일 </summary>
    public string encryptedDay;

    /// <summary> 영웅타입</summary>
    public string encryptedBossType;

    /// <summary> 난이도 </summary>
    public string encryptedDifficulty;

    /// <summary> 클리어 보상 </summary>
    public string encryptedRewardItem;

    /// <summary> 맵인덱스 </summary>
    public string encryptedMapIndex;

    /// <summary> 부활 비용 </summary>
    public string encryptedReviveCost;

    //----------------------------------
    public static string key = "dydlf#7";

    /// <summary>
    /// Each read decrypts with the static key and parses again, so values are never cached.
    /// int.Parse throws if the decrypted text is not an integer. The setters discard whatever is
    /// assigned, so only the encrypted string fields carry data.
    /// </summary>
    public int Day       { get { return int.Parse(AES.AESDecrypt128(encryptedDay, key));       } set { } }
	public int BossType  { get { return int.Parse(AES.AESDecrypt128(encryptedBossType, key));  } set { } }
    public int Difficulty    { get { return int.Parse(AES.AESDecrypt128(encryptedDifficulty, key));} set { } }
    public int RewardItem    { get { return int.Parse(AES.AESDecrypt128(encryptedRewardItem, key));} set { } }
    public int MapIndex      { get { return int.Parse(AES.AESDecrypt128(encryptedMapIndex, key));  } set { } }
    public int ReviveCost    { get { return int.Parse(AES.AESDecrypt128(encryptedReviveCost, key));  } set { } }



    /// <summary>
    /// The numeric values are fixed by the data tables, so reordering or renumbering members
    /// changes what stored BossType numbers mean.
    /// </summary>
    public enum EBossType
    {
        /// <summary>
        /// None is -1, so a 0 BossType is Defence rather than "no boss".
        /// </summary>
        None	= -1,	// no active
        Defence = 0,    // Hal기사단장 Defence			: 리더
        Melee   = 1,    // 하네브란트 Attacker melee	: 아타커
        Ranged  = 2,    // 티티나						: 아처
        Heal    = 3,    // 솜성피                       : 힐러
        /// <summary>
        /// Max takes 4 and is an exclusive bound: valid types are 0 to 3.
        /// </summary>
        Max,
    }
    
	/// <summary>
	/// Per the comments, the multiplier is the value times 0.5. For example, Hard (4) gives 2.
	/// </summary>
	public enum EDifficulty
	{
		None			= 0,
		VeryEasy		= 1,		// 0.5배 (기준)
		Easy			= 2,		// 1배
		Normal			= 3,		// 1.5배
		Hard			= 4,		// 2배
		VeryHard		= 5,		// 2.5배
		Diabolic		= 6,		// 3배
		/// <summary>
		/// Max equals Diabolic, so unlike EBossType.Max it is an inclusive upper bound.
		/// </summary>
		Max				= 6,
	}

	/// <summary>
	/// These expose the enum values as plain ints to compare against the decrypted BossType.
	/// </summary>
	public static int  Defence { get { return (int)EBossType.Defence; } }
	public static int  Melee   { get { return (int)EBossType.Melee; } }
	public static int  Ranged  { get { return (int)EBossType.Ranged; } }
	public static int  Heal    { get { return (int)EBossType.Heal; } }
}

[System.Serializable]
public class ResHeroPlusOpenInfo
{
	// 필요 소비 재화 종류
	public enum EConsumeType
	{
		CType_None			= 0,
		/// <summary>
		/// Implicit values: Gold is 1 and Crystal is 2.
		/// </summary>
		CType_Gold			,
		CType_Crystal		,
	}
	
	// 합성 등급
	public enum ECombineGrade
	{
		/// <summary>
		/// Grades start at 2; no grade 1 exists.
		/// </summary>
		CombineGrade2nd		= 2,
		CombineGrade3rd		= 3,
		CombineGrade4th		= 4,
		CombineGrade5th		= 5,
		CombineGrade6th		= 6,
		CombineGrade7th		= 7,
		
		/// <summary>
		/// Min and Max alias real grades, giving an inclusive range of 2 to 7.
		/// </summary>
		CombineGradeMin		= CombineGrade2nd,
		CombineGradeMax		= CombineGrade7th,
	};
	
	//------------------------------------------------------------------------------
	// 속성
	
	public EConsumeType		ConsumeType;	// 필요 소비 재화 종류
	public int				CombineGrade;	// 합성 등급
	public int				NeedsPrice;		// 필요 비용
	public int				Repeat;			// 하루 반복 수
}

[System.Serializable]
public class ResCostumeInfo
{
	public string encryptedCharID;			// 캐릭터 아이디
	public string encryptedCostumeID;		// 의상 아이디
	public string encryptedProductID;		// 상품 아이디
	public string encryptedAttack;			// 증가 공격력
	public string encryptedDefence;			// 증가 방어력
	public string encryptedHP;				// 증가 체력
	public string Description;				// 설명
	//----------------------------------
	public static string key = "zjtmxba@2";
	
	/// <summary>
	/// These properties have no setters, so a serializer sees only the encrypted strings. Each read
	/// decrypts and parses again, and throws on non-integer text.
	/// </summary>
	public int CharID { get { return int.Parse(AES.AESDecrypt128(encryptedCharID, key)); } }
	public int CostumeID { get { return int.Parse(AES.AESDecrypt128(encryptedCostumeID, key)); } }
	public int ProductID { get { return int.Parse(AES.AESDecrypt128(encryptedProductID, key)); } }
	public int Attack { get { return int.Parse(AES.AESDecrypt128(encryptedAttack, key)); } }
	public int Defence { get { return int.Parse(AES.AESDecrypt128(encryptedDefence, key)); } }
	public int HP { get { return int.Parse(AES.AESDecrypt128(encryptedHP, key)); } }

	public enum ECostumeType
	{
		ECT_NONE = 0,
		/// <summary>
		/// ECT_None aliases ECT_NONE, so ECT_Done stays at 1. Later members count up from there, so
		/// inserting a member shifts every following value.
		/// </summary>
		ECT_None = ECT_NONE,
		ECT_Done,			// 착용 가능
		ECT_PutOn,			// 착용 중 
		ECT_PurchaseON,		// 구매 가능
		ECT_PurchaseOFF,	// 구매 불가
	}
}

[System.Serializable]
public class ResSCModeInfo
{
	// 생과사의 모드의 타입
	public enum ESCModeType
	{
		ESCMode_None				=	0,
		ESCMode_HeavenTowerAttack	=	1,
		ESCMode_HellTowerAttack		=	2,
		ESCMode_HeavenTimeAttack	=	3,
		ESCMode_HellTimeAttack		=	4,
	}

	// 속성
	public string encryptedCampType;	// 천계,지옥 타입
	public string encryptedLevel;		// 천계,지옥 레벨
	public string encryptedStage;		// 스테이지
	public string encryptedMap;			// 맵 인덱스
	public string encryptedGlobalBuff;	// 글로벌 버프
	//----------------------------------
	public static string key = "wjdqhrwk@2";
	
	public int CampType { get { return int.Parse(AES.AESDecrypt128(encryptedCampType, key)); } }
	public int Level { get { return int.Parse(AES.AESDecrypt128(encryptedLevel, key)); } }
	public int Stage { get { return int.Parse(AES.AESDecrypt128(encryptedStage, key)); } }
	public int MapIndex { get { return int.Parse(AES.AESDecrypt128(encryptedMap, key)); } }
	public int GlobalBuffIndex { get { return int.Parse(AES.AESDecrypt128(encryptedGlobalBuff, key)); } }
}

[System.Serializable]
public class ResTimeAttack
{
	// 속성
	public int Type;					// 타입
	public int Stage;					// 스테이지
	public int MapIndex;				// 맵 인덱스
	public string encryptedBonusTime;	// 보너스 타임
	//----------------------------------
	public static string key = "xkdladjxor@2";
	
	public int BonusTime { get { return int.Parse(AES.AESDecrypt128(encryptedBonusTime, key)); } }
}

[System.Serializable]
public class ResDroiyanAttackRankInfo
{
	// 속성
	public int Type;					// 굴욕의탑 타입	//(1=상급, 2=하급)
	public int Rank;					// 랭킹
	public int MapIndex;				// 맵 인덱스
	public string encryptedDifficult;	// 난이도
	public string encryptedStage;		// 스테이지
	//----------------------------------
	public static string key = "emfhdl@2#6disclarhd@9";
	
	public int Difficult { get { return int.Parse(AES.AESDecrypt128(encryptedDifficult, key)); } }
	public int Stage { get { return int.Parse(AES.AESDecrypt128(encryptedStage, key)); } }
}

[System.Serializable]
public class ResDroiyanAttackBotInfo
{
	// 속성
	public int		BotRank;			// 봇 등수
	public string	BotName;			// 이름
	public string	InsigniaIcon;		// 배지 파일 패스
}

[System.Serializable]
public class ResDroiyanAttackMapButtonInfo
{
	// 등장할 버튼의 종류
	public enum EButtonType
	{
		EButton_None				=	0,
		EButton_Battle				=	1,
		EButton_RewardBox			=	2,
	}

	// 속성
	public int				Step;			// 몇 번째 버튼인가
	public EButtonType		Type;			// 버튼타입
	public int				property;		// 버튼 정보
	public bool				IsActive;		// 버튼 활성화 유무

	public string			encryptedEnemyBuff;	// 적 버프
	//----------------------------------
	public static string key = "aoqqjxmsmfd@ilcalsrrhd@9";
	
	public int EnemyBuff { get { return int.Parse(AES.AESDecrypt128(encryptedEnemyBuff, key)); } }
}

[System.Serializable]
public class ResChampLeagueBonusPoint
{
	// 속성
	public int				PlayCount;		// 플레이 횟수
	public int				BonusPoint;		// 증가되는 보너스 포인트
}

[System.Serializable]
public class ResChampLeagueRefreshList
{
	// 속성
	public int				TryCount;		// 1일 시도횟수
	public int				NeedsGold;		// 1일 소비할 골드
}

[System.Serializable]
public class ResVipExp
{
	// 속성
	public int				vipLevel;		//vip Level
	public int				vipExpMax;		//max exp
	public int				dayKeyBuy;		//day key buy
	public int				dayRelicBuy;	//day relic buy
	public int 				dayGoldBuy;		//day gold buy
	public int				arenaMax;
	public int				champsMax;
	public int				relicMax;
	public int				heroInvenMax;
	public int				itemInvenMax;

	public static string key = "wndrnr@5";

}

[System.Serializable]
public class ResVipReward
{
	// 속성
	public int				vipLevel;		//vip Level
	public string			vipBenefit;		//vip benefit
}
