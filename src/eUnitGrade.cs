public enum eUnitGrade
{
	Patriot = 11,	// 임페리얼 수호신 (불사 전사, HeroInfo.IsImmortalWarrior)
}
