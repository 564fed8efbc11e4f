/*
 * Combines up to six material badges (packet 232). On success the materials are removed from
 * AccountInfo, the reward badge is built from the response and added, and gold is set to the
 * server's value. The input slots are cleared in Completed.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 신표 조합: 재료 신표(최대 6개)를 없애고 새 신표 하나를 받는다.
//---------------------------------------------------------------------//
public class WebProtocol_Badge_Combine : WebProtocol
{
	/// <summary>
	/// Callers fill these slots before Request; null or empty slots are sent as empty strings and
	/// skipped when deleting.
	/// </summary>
	public string[] badge_seq = new string[6];

	public BadgeInfo reward_badge;
	public string select_badge_seq = string.Empty;		// 결과 연출에 쓰는 재료 신표

	protected override void Reset()
	{
		base.Reset();
		reward_badge = null;
		select_badge_seq = string.Empty;
	}

	/// <summary>
	/// Failed skips Completed on a connection failure, so the slots survive a retry and are cleared
	/// only when the request really ends.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		for (int i = 0; i < badge_seq.Length; ++i)
			badge_seq[i] = null;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		for (int i = 0; i < badge_seq.Length; ++i)
			parameters.Add(new Parameter(string.Format("badge_seq_{0}", i + 1), badge_seq[i] ?? string.Empty));
		parameters.Add(new Parameter("packet_type", "232"));

		StartCoroutine(httpPost(parameters, Ack_BadgeCombine));
		return true;
	}

	void Ack_BadgeCombine(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		// 재료로 사라진 신표
		for (int i = 0; i < badge_seq.Length; ++i)
		{
			if (!string.IsNullOrEmpty(badge_seq[i]))
				Singleton<AccountInfo>.instance.DeleteBadge(badge_seq[i]);
		}

		JSONNode data = JsonData_Ack["reward_badge"];
		reward_badge = new BadgeInfo();
		reward_badge.SetProperty(data);
		reward_badge.SetEquipSlot(data["badge_type"].AsInt);
		reward_badge.SetOptionList(data);
		Singleton<AccountInfo>.instance.AddBadge(reward_badge);

		select_badge_seq = JsonData_Ack["select_badge_seq"].Value;
		// Gold is overwritten with the server's total, not adjusted by a cost.
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		Succeed(result);
	}
}
