using System.Security.Cryptography;
using System.Xml.Serialization;
using System;

/// <summary>
/// One loading tip entry.
/// </summary>
[System.Serializable]
public class ResMapTip
{
    public int TipID;
    public int Frequence;      // Desc 에 적힌 내용에 따라 팁이 나올지 말지를 여기 할당된 숫자에 따라 정하는 변수, 특정 몹 이벤트를 기다리는 이벤트 옵션 이다.

    public string Description;
}

[System.Serializable]
public class ResMapExp 
{
    public int NeedExp;
    public int GoldUpBuff;
    public int DropUpBuff;
}

[System.Serializable]
public class ResMap
{
    public string sindex;
    /// <summary>
    /// Parsed on every read. A value that is not an integer throws FormatException.
    /// </summary>
    public int Index { get { return int.Parse(sindex); } }
    public int ActIdx;
    public string MapName;
    public string encryptedSceneName;
    /// <summary>
    /// These getters decrypt on every read using the default key, so cache the result if it is read
    /// often.
    /// </summary>
    public string SceneName { get { return Utility.AES.AESDecrypt128(encryptedSceneName); } }
    public string encryptedCampType;
    public int CampType { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedCampType)); } }    //배틀환경 (배틀/레이드 몬스터/아이템 구분)
    public string encryptedSpawnIndex;
    public int SpawnIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedSpawnIndex)); } }

    public int FirstDropItem;
    public int RankDrop2;
    public int RankDrop3;
    public int RankDrop4;
    public int RankDrop5;

    public int LinkMap;
    public float Area1Exp;
    public float Area2Exp;
    public float Area3Exp;
    public float AccountExp;

    /// <summary>
    /// Min and max gold for each of the three areas.
    /// </summary>
    public float Area1GoldMin;
    public float Area1GoldMax;
    public float Area2GoldMin;
    public float Area2GoldMax;
    public float Area3GoldMin;
    public float Area3GoldMax;

    public int Area3ItemGroup;

    public float KeyDecline;         // 맵에 진입 하기 위해 소비되는 열쇠 감소량
    public float StaminaDecline;     // 맵에 진입 하기 위해 소비되는 활력 감소량

    public string LoadingImg;
    public int TipID;
    public string MusicName;
    public int NPC_Index;
    public int MapEXP;
}
