/*
 * Serializable skill row. Index decrypts with the default key. The other encrypted fields decrypt
 * with this class's key joined to the encrypted index text, so each row has its own key and
 * changing encryptedIndex breaks them. Params and cooldowns return 0 for an empty field and parse
 * with the invariant culture. The two cooldowns are decrypted once and then served from a
 * non-serialized CryptoFloat.
 */
using UnityEngine;

[System.Serializable]
public class ResSkill
{
	public enum eActionType {
		Action = 0,
		Summon,
		Stay,
		Auto,
		Race_Stay,
	};
	/// <summary>
	/// NORMAL is only another name for eActionType.Action.
	/// </summary>
	public static class SkillType { public const eActionType NORMAL = eActionType.Action; }
	public enum eBuffType {
		None = 0,
		Buff,
		Debuff,
	};

    public static string key = "SKILL_AES_KEY_PLACEHOLDER";

    public string encryptedIndex;				// 스킬 번호.
    public int Index { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedIndex)); } }
    public int					BulletResID;			// 총알 번호.
	public eBuffType			BuffType;				// 버프 종류.
	public string Name;			// 스킬 이름.
	public string Sound_Take;
    public string Desc;			// 스킬 설명.
    public string encryptedClassName;			// 스킬 판정 스크립트 클래스(enum의 동작을 보충 설명하는 역할).
    /// <summary>
    /// The key suffix is encryptedIndex, the encrypted text, not the decrypted Index.
    /// </summary>
    public string ClassName { get { return Utility.AES.AESDecrypt128(encryptedClassName, key + encryptedIndex); } }
    public eActionType			Type;					// 스킬 타입 (액션인지 스테이형인지).
	public string Sound_Active;
    public string encryptedParam_1;			// 스킬 조건 1.
    /// <summary>
    /// A null or empty field returns 0 without decrypting; the invariant culture reads "1.5" as 1.5
    /// even on a device whose locale uses a decimal comma.
    /// </summary>
    public float Param_1 { get { if (string.IsNullOrEmpty(encryptedParam_1)) return 0.0f; else return float.Parse(Utility.AES.AESDecrypt128(encryptedParam_1, key + encryptedIndex), System.Globalization.CultureInfo.InvariantCulture); } }
    public string encryptedParam_2;			// 스킬 조건 2.
    public float Param_2 { get { if (string.IsNullOrEmpty(encryptedParam_2)) return 0.0f; else return float.Parse(Utility.AES.AESDecrypt128(encryptedParam_2, key + encryptedIndex), System.Globalization.CultureInfo.InvariantCulture); } }
    public string encryptedParam_3;			// 스킬 조건 3.
    public float Param_3 { get { if (string.IsNullOrEmpty(encryptedParam_3)) return 0.0f; else return float.Parse(Utility.AES.AESDecrypt128(encryptedParam_3, key + encryptedIndex), System.Globalization.CultureInfo.InvariantCulture); } }
    public string encryptedParam_4;			// 스킬 조건 4.
    public float Param_4 { get { if (string.IsNullOrEmpty(encryptedParam_4)) return 0.0f; else return float.Parse(Utility.AES.AESDecrypt128(encryptedParam_4, key + encryptedIndex), System.Globalization.CultureInfo.InvariantCulture); } }
    public string Sound_EnterBuffer;
	public string encryptedParam_5;			// 스킬 조건 5.
    public float Param_5 { get { if (string.IsNullOrEmpty(encryptedParam_5)) return 0.0f; else return float.Parse(Utility.AES.AESDecrypt128(encryptedParam_5, key + encryptedIndex), System.Globalization.CultureInfo.InvariantCulture); } }

    /// <summary>
    /// Not serialized, so the cache is not saved with the data and is rebuilt on the first read.
    /// </summary>
    [System.NonSerialized]
    private CryptoFloat CryptoCoolTime = null;
	public string encryptedCoolTime;					// 스킬 쿨타임.
    public float CoolTime { get { if (string.IsNullOrEmpty(encryptedCoolTime)) return 0.0f;
        // The first read decrypts and stores the value, and later reads call ReassignValue
        // instead, so a change to encryptedCoolTime after the first read does not change CoolTime.
        if( CryptoCoolTime == null )
        {
            CryptoCoolTime = new CryptoFloat( "Skill_CoolTime" );
            CryptoCoolTime.value = float.Parse( Utility.AES.AESDecrypt128( encryptedCoolTime, key + encryptedIndex ), System.Globalization.CultureInfo.InvariantCulture );
        }
        else
            CryptoCoolTime.ReassignValue();
        return CryptoCoolTime.value; } }

    [System.NonSerialized]
    private CryptoFloat CryptoGlobal_CoolTime = null;
	public string encryptedGlobal_CoolTime;				// 스킬 공용 쿨타임(포션 계열).
    /// <summary>
    /// Follows the same empty-check and caching pattern as CoolTime, with its own cache.
    /// </summary>
    public float Global_CoolTime { get { if (string.IsNullOrEmpty(encryptedGlobal_CoolTime)) return 0.0f;
        if( CryptoGlobal_CoolTime == null )
        {
            CryptoGlobal_CoolTime = new CryptoFloat( "Skill_GlobalCoolTime" );
            CryptoGlobal_CoolTime.value = float.Parse( Utility.AES.AESDecrypt128( encryptedGlobal_CoolTime, key + encryptedIndex ), System.Globalization.CultureInfo.InvariantCulture );
        }
        else
            CryptoGlobal_CoolTime.ReassignValue();
        return CryptoGlobal_CoolTime.value; } }

    public string IconName;			// 스킬 아이콘 이름.
	public string encryptedGroupSkillID;            // 사슬 스킬 그룹 UID - 버프 겹침 방지를 위해 사슬 스킬이 존재합니다. 사슬 스킬끼리 서로 사슬 UID가 일치합니다.
    /// <summary>
    /// Unlike the params, this has no empty check, so an empty field still goes through decryption.
    /// </summary>
    public string GroupSkillID { get { return Utility.AES.AESDecrypt128(encryptedGroupSkillID, key + encryptedIndex); } }
	public string encryptedTransformSkillID;		// 변신 스킬 UID - 스킬 남용으로 보기보다 문양 정령 스킬 확률로 변신 관련 스킬을 넣기로 함. 
    public string TransformSkillID { get { return Utility.AES.AESDecrypt128(encryptedTransformSkillID, key + encryptedIndex); } }
}
