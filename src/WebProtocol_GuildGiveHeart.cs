/*
 * Donates hearts to the player's guild with packet type 245, sending the account's current
 * Guild_ID and giveHeartType as its integer value. When ErrorCode is zero, the reply replaces the
 * account's heart value, donation cooldown time and donation count. The type used is recorded on
 * the account, and the cached guild's heart count is updated.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------//
// 길드에 하트 기부: 종류마다 하트 수와 쿨타임이 다르다 (10: 1분, 50: 1시간, 100: 6시간).
//---------------------------------------------------------------------//
public class WebProtocol_GuildGiveHeart : WebProtocol
{
	public enum EDonationType
	{
		None = 0,
		Heart1,
		Heart10,
		Heart20,
		HeartNew10,
		HeartNew50,
		HeartNew100,
	}

	/// <summary>
	/// The number sent is the enum's position. None is 0, so HeartNew10 goes out as 4, HeartNew50
	/// as 5 and HeartNew100 as 6.
	/// </summary>
	public EDonationType giveHeartType = EDonationType.HeartNew10;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		parameters.Add(new Parameter("donation_type", ((int)giveHeartType).ToString()));
		parameters.Add(new Parameter("packet_type", "245"));

		StartCoroutine(httpPost(parameters, Ack_GiveHeart));
		return true;
	}

	void Ack_GiveHeart(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		Account account = Singleton<AccountInfo>.instance.Account;
		account.Heart = JsonData_Ack["heart"].Value;
		account.Guild_GiveHeartType = (int)giveHeartType;
		account.Guild_CoolTimeGiveHeart = JsonData_Ack["give_time"].Value;
		account.Guild_GiveHeartCount = JsonData_Ack["give_heart_count"].Value;
		Singleton<AccountInfo>.instance.Guild.HeartCount = JsonData_Ack["guild_heart"].AsInt;

		Succeed(result);
	}
}
