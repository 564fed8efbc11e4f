namespace Utility
{
	// 오브젝트 이름 앞머리 (이름 + 슬롯 번호).
	public static class const_string
	{
		public const string MyUnit = "MyUnit";
		public const string Enemy = "Enemy";
	}
}
