// 캐릭터 종류 중 영웅(플레이어가 쓰는 캐릭터).
public static class CharacterType
{
	public const ResCreature.eCharacterType Hero = ResCreature.eCharacterType.Character;
}
