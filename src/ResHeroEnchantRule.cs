using UnityEngine;

[System.Serializable]
public class ResHeroEnchantRule
{
    public int TargetGrade; // 대상
    public int MaterialGrade;   // 재료
    public int MaterialType;    // 재료 종류 (0 : 뽑기, 1: 룬 가루)
    public int Rate;    // 익성도
    public int Point;   // 재료 가치
}
