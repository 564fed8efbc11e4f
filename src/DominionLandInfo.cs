/*
 * One dominion land: its number, the holding guild's name and mark, points and destroyed time.
 */
using System;

public class DominionLandInfo
{
	public int number;
	public string guildName = string.Empty;
	public string guildMark = string.Empty;
	public long point;
	public DateTime destoryedDate = DateTime.MinValue;
}
