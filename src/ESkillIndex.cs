//// 유닛의 액티브 스킬 순서
public enum ESkillIndex
{
	Active1,
	Active2,
	Active3,
	Active4,
	Active5
}
