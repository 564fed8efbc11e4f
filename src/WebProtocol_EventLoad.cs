/*
 * Loads the event summary: the growth-plan value, two live-event flags, the cash-event point and
 * claimed index, and one SCashEventInfo per charge_info entry with its reward item indices and
 * target. Parsing only appends to the list, so clearing it in Reset keeps reloads from stacking
 * duplicate entries. WebProtocol_EventCashPlan later updates CashEventRecv on this shared
 * instance.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
//이벤트 정보 로드
//---------------------------------------------------------------------//
public class WebProtocol_EventLoad : WebProtocol
{
	public class SCashEventInfo
	{
		public int[] RewardIndex;
		public int SuccessValue;

		public SCashEventInfo(JSONNode reward)
		{
			// One slot is made per reward entry, each holding that entry's msg_item index.
			RewardIndex = new int[reward.Count];
			for (int i = 0; i < RewardIndex.Length; ++i)
				RewardIndex[i] = reward[i]["msg_item"].AsInt;
		}
	}

	public bool bMoreRechargeEvent;
	public bool bCashEvent;

	public int GrowPlanValue;
	public int CashEventPoint;
	public int CashEventRecv;

	public List<SCashEventInfo> CashEventInfos = new List<SCashEventInfo>();

	public DateTime EventStartTime;
	public DateTime EventEndTime;

	public WebProtocol_EventLoad()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		// Without this clear, each reload would add a second copy of every charge_info entry.
		CashEventInfos.Clear();
	}

	public override bool Request(WebProtocol.OnAckDelegate InOnSucceed = null, WebProtocol.OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> list = new List<WebProtocol.Parameter>();
		list.Add(new WebProtocol.Parameter("packet_type", 220.ToString()));
		base.StartCoroutine(base.httpPost(list, new WebProtocol.OnResultDelegate(this.AckEventLoad)));
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			this.Failed(result);
			return WebProtocol.ErrorCode_CannotConnect;
		}

		this.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
		return this.ErrorCode;
	}

	private void AckEventLoad(bool bError, string result)
	{
		base.Ack(bError, result);
		if (this.ErrorCode != 0)
		{
			this.Succeed(result);
			return;
		}

		GrowPlanValue = this.JsonData_Ack["growthplan"].AsInt;

		JSONNode Event = this.JsonData_Ack["live"];
		// Each flag is true only for values above zero, so 0 or a negative value gives false.
		bMoreRechargeEvent = Event["add_cry_stal_event"].AsInt > 0;
		bCashEvent = Event["charge_event"].AsInt > 0;
		CashEventPoint = Event["user_point"].AsInt;
		CashEventRecv = Event["recv"].AsInt;
		string sStartTime = string.Empty;
		string sEndTime = string.Empty;

		JSONNode EventList = this.JsonData_Ack["charge_info"];
		for (int i = 0; i < EventList.Count; i++)
		{
			JSONNode eventInfo = EventList[i];
			SCashEventInfo newInfo = new SCashEventInfo(eventInfo["reward"]);
			newInfo.SuccessValue = eventInfo["success"].AsInt;

			// Event dates come from the first entry that carries a non-empty value; later entries
			// cannot change them.
			if( string.IsNullOrEmpty(sStartTime) )
				sStartTime = eventInfo["event_start"].Value;

			if( string.IsNullOrEmpty(sEndTime) )
				sEndTime = eventInfo["event_end"].Value;

			CashEventInfos.Add(newInfo);
		}

		// With no entries or an unparsable date, both times fall back to DateTime.MinValue.
		if (!DateTime.TryParse(sStartTime, out this.EventStartTime))
			EventStartTime = DateTime.MinValue;

		if (!DateTime.TryParse(sEndTime, out this.EventEndTime))
			EventEndTime = DateTime.MinValue;

		this.Succeed(result);
	}
}
