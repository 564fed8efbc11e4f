// 채팅 줄의 눌리는 이름/아이템 (값은 PopupUI_Chat.ChatCollidType 의 동작: 유저 방문, 아이템 정보, 길드 방문).
public enum EColliderType
{
	SysUserName = PopupUI_Chat.ChatCollidType.VisitUser,
	SysItemName = PopupUI_Chat.ChatCollidType.ItemInfo,
	GuildTowerBossKill = PopupUI_Chat.ChatCollidType.VisitGuild,
}
