//// 엔진 쪽 유닛 분류 : ResCreature 의 직업 분류와 같은 값
public static class idEngineInfo
{
	public struct eUnitClass
	{
		public ResCreature.eClassType Value;

		public static explicit operator eUnitClass(ResCreature.eClassType e)
		{
			return new eUnitClass { Value = e };
		}

		public static implicit operator ResCreature.eClassType(eUnitClass c)
		{
			return c.Value;
		}
	}
}
