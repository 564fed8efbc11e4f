/// <summary>
/// Holds one friend's hero for a battle, with that hero's weapon, armor, accessory and six badges,
/// keyed by the friend UID given at construction.
/// </summary>
public class FriendBattleInfo
{
	public string FriendUID = string.Empty;
	public HeroInfo heroInfo;
	public EquipmentInfo WeaponInfo;
	public EquipmentInfo ArmorInfo;
	public EquipmentInfo AccessoryInfo;
	public BadgeInfo ChampionBadge;
	public BadgeInfo CureBadge;
	public BadgeInfo GuardianBadge;
	public BadgeInfo MagicalpowersBadge;
	public BadgeInfo HeavenBadge;
	public BadgeInfo HellBadge;

	public FriendBattleInfo(string friendUID)
	{
		FriendUID = friendUID;
	}
}
