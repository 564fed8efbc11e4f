/*
 * Holds one friend entry as the account keeps it, with the times of its last actions stored as
 * strings. IsAllowSendHeart parses LastHeartGiveTime and compares it with the account's server
 * time.
 */
using System;

public class FriendInfo
{
	public enum FriendType
	{
		Game,
		KakaoOrBand,
		Guild
	}

	/// <summary>
	/// Exposes FriendType.Game as the constant EType.Game.
	/// </summary>
	public static class EType
	{
		public const FriendType Game = FriendType.Game;
	}

	public string UID = string.Empty;
	public string NickName = string.Empty;
	public FriendType Type = FriendType.Game;
	public string TypeUserID = string.Empty;
	public int Level;
	public byte ArenaRank;
	public string HeroUID = string.Empty;
	public int HeroResIdx;
	public int HeroLevel;
	public int HeroGrade;
	public int HeroEnchant;
	public int HeroTranscend;
	public int HeroMedicineUseAtk;
	public int HeroMedicineUseDef;
	public int HeroMedicineUseHp;
	public string LastLoginTime = string.Empty;
	public string LastHeartGiveTime = string.Empty;
	public string LastHeartToSendTime = string.Empty;
	public string LastRelicTakeTime = string.Empty;
	public string LastStoryTakeTime = string.Empty;
	public string LastTowerTakeTime = string.Empty;

	// 하트는 하루에 한 번 보낼 수 있다
	public bool IsAllowSendHeart
	{
		get
		{
			DateTime last;
			// An empty or unparseable time counts as never sent, so a heart is allowed.
			if (!DateTime.TryParse(LastHeartGiveTime, out last))
				return true;
			// Exactly 24 hours after the last send already counts as allowed.
			return Singleton<AccountInfo>.instance.serverTime.Subtract(last).TotalHours >= 24;
		}
	}
}
