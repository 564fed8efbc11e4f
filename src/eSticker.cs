// HeroItemSticker.SetSticker 의 bJoiningParty: 1 파티 참가, 2 아레나 참가.
public enum eSticker
{
	ExistInParty = 1,
	ExistInArenaParty = 2,
}
