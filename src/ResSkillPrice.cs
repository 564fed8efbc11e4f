[System.Serializable]
public class ResSkillPrice
{
    public int HeroGrade;       // 히어로 등급
    public int EnchantGrade;    // 강화 수치
    public int RelicPrice;      // 조각 가격
    public int PowderPrice;     // 크리스탈 가루 가격
    public int EnchantRate;     // 강화 성공률
}
