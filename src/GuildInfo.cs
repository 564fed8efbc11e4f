/*
 * Holds one guild's data. GuildUserCount is derived from userList, so it changes only when member
 * entries are added or removed.
 */
using System;
using System.Collections.Generic;

public class GuildInfo
{
	public string UID = string.Empty;
	public string Name = string.Empty;
	public string MarkIcon = string.Empty;
	public string Notice = string.Empty;
	public string BoardNotice = string.Empty;
	public bool AutoJoinFlag;
	public int Grade;
	public int Ranking;
	public int RankingRate;
	public long gtdPoint;
	public int HeartCount;
	public int GuildMaxUserCount;
	public int GuildRaidMaxJoinCount;
	public double GuildBossHP;
	public double GuildBossMaxHP;
	public byte LandNumber;
	public byte LastLandNumber;
	/// <summary>
	/// This property and SelectedLastLandNumber are read-only views of LandNumber and
	/// LastLandNumber, so setting those fields changes them.
	/// </summary>
	public byte SelectedCurLandNumber { get { return LandNumber; } }		// 고른 점령지 (no_territory)
	public byte SelectedLastLandNumber { get { return LastLandNumber; } }
	public DateTime SelectedLandJoinDate = DateTime.MinValue;
	public int trophy1;
	public int trophy2;
	public int trophy3;
	public int trophy4;
	public int trophy5;
	public int trophy6;
	public Dictionary<string, GuildUserInfo> userList = new Dictionary<string, GuildUserInfo>();

	public int GuildUserCount { get { return userList.Count; } }
}
